/*
 * Data holder for one message attachment: its name, extension, id, part number, size, whether it
 * has been saved, and its original path.
 */
namespace Z_Notifier.Classes
{
    public class Attachment
    {
        public string id { get; set; }
        public string filename { get; set; }
        public string extension { get; set; }
        public int  part { get; set; }
        public bool saved { get; set; }
        public long size { get; set; }

        public string originalPath { get; set; }

        /// <summary>
        /// The parameters come in a different order from the property declarations (filename first,
        /// id third), so positional calls must follow this signature.
        /// </summary>
        public Attachment(string filename, string extension, string id, int part, long size, bool saved, string originalPath)
        {
            this.filename = filename;
            this.extension = extension;
            this.id = id;
            this.part = part;
            this.size = size;
            this.saved = saved;
            this.originalPath = originalPath;
        }
    }
}

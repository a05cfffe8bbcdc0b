/*
 * Carries a license check result: status and message, plus days and two flag strings filled when
 * the server's JSON is deserialized.
 */
namespace Z_Notifier.Classes
{
    public class LicenseResponse
    {
        public string status { get; set; }
        public string message { get; set; }
        public int days { get; set; }
        public string trial { get; set; }
        public string checkUpdatesOnStart { get; set; }
        /// <summary>
        /// Starts status and message empty; the other fields keep their defaults.
        /// </summary>
        public LicenseResponse()
        {
            this.status = "";
            this.message = "";
        }
        public LicenseResponse(string status, string message)
        {
            this.status = status;
            this.message = message;
        }
    }
}

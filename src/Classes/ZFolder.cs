/*
 * Folder record with ids, name, path, color fields, message counts, a parent string l and a type
 * string.
 */
namespace Z_Notifier.Classes {
	public class ZFolder {
		public string id { get; set; }
		public string sharedId { get; set; }
		public string name { get; set; }
		public int unreadMessage { get; set; }
		public string path { get; set; }
		public string color { get; set; }
		public string rgb { get; set; }
		public int totalMessage { get; set; }
		public bool isLocal { get; set; }
		public string l { get; set; }
		public string type { get; set; }

		/// <summary>
		/// color is assigned twice, so a new folder ends with color and rgb both empty and isLocal
		/// true.
		/// </summary>
		public ZFolder() {
			color = "0";
			isLocal = true;
			rgb = "";
			color = "";
		}

		/// <summary>
		/// Includes only id, name, isLocal and the two message counts; path, color and type are
		/// left out.
		/// </summary>
		public override string ToString() {
			return "id: " + id +
				",name: " + name +
				",isLocal: " + isLocal +
				",totalMessage:" + totalMessage +
				",unreadMessage: " + unreadMessage;
		}
	}
}

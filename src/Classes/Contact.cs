/*
 * Serializable contact record holding an id, a file-as string, a full name, an email address and
 * its ContactType.
 */
using System;

namespace Z_Notifier.Classes {
	[Serializable()]
	public class Contact {
		/// <summary>
		/// The arguments come in a different order from the properties: completeName comes before
		/// email.
		/// </summary>
		public Contact(string id, string fileAsString, string completeName, string email, ContactType type) {
			this.id = id;
			this.fileAsString = fileAsString;
			this.completeName = completeName;
			this.email = email;
			this.type = type;
		}

		public string id { get; set; }
		public string fileAsString { get; set; }
		public string email { get; set; }
		public string completeName { get; set; }
		public ContactType type { get; set; }
	}
}

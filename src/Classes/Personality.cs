/*
 * Serializable sending identity with an id, display fields, an email address, a default flag and a
 * PersonalityType; getCompleteName builds the text used to label it.
 */
using System;

namespace Z_Notifier.Classes {
	[Serializable()]
	public class Personality {

		public Personality() {

		}

		/// <summary>
		/// completeName and isDefault are not set here and stay null and false.
		/// </summary>
		public Personality (string id, string name, string email, string fromDisplay, PersonalityType type) {
			this.id = id;
			this.name = name;
			this.fromDisplay = fromDisplay;
			this.email = email;
			this.type = type;
		}

		public string id { get; set; }
		public string name { get; set; }
		public string fromDisplay { get; set; }
		public string completeName { get; set; }
		public string email { get; set; }
		public bool isDefault { get; set; }
		public PersonalityType type { get; set; }

		/// <summary>
		/// With name "Work", fromDisplay "Desk" and type Identity this returns "Work (Desk
		/// &lt;email&gt;) - Identity"; an empty name drops the name and its space, and an empty or
		/// null fromDisplay drops the parentheses and the display part.
		/// </summary>
		public string getCompleteName() {
			if(fromDisplay != null && fromDisplay != "") {
				return (name != "" ? name + " " : "") + "(" + fromDisplay + " <" + email + ">) - " + type.ToString();
			} else {
				return (name != "" ? name + " " : "") + "<" + email + "> - " + type.ToString();
			}
		}
	}
}

/*
 * Serializable signature record with a name, a type string and content.
 */
using System;

namespace Z_Notifier.Classes {
	[Serializable()]
	public class Signature {
		public Signature() {

		}

		public string name { get; set; }
		public string type { get; set; }
		public string content { get; set; }
	}
}

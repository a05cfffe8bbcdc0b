/*
 * Message summary with id, folder, participants, subject, fragment, date and priority.
 */
using System.Collections.Generic;

namespace Z_Notifier.Classes {
	public class ZMessage {
		public string id { get; set; }
		public string folder { get; set; }
		public List<Participant> participants { get; set; }
		public string subject { get; set; }
		public string fragment { get; set; }
		/// <summary>
		/// DebugFunctions.getEmails compares this value with Config.lastRead, so both must use the
		/// same unit.
		/// </summary>
		public long date { get; set; }
		/// <summary>
		/// This is a field rather than a property.
		/// </summary>
		public EmailPriority priority;

		public ZMessage() {
			id = "";
			participants = new List<Participant>();
			subject = "";
			fragment = "";
			priority = EmailPriority.normal;
		}
	}
}

/*
 * Mutable email with participants, subject, HTML and text bodies, attachments, format and
 * priority.
 */
using System.Collections.Generic;

namespace Z_Notifier.Classes {
	public class ZEmail {
		public string id;

		public List<Participant> participants;
		public string subject;
		public string html;
		public string text;
		public List<Attachment> attachments;
		public EmailFormat format;
		public EmailPriority priority;

		/// <summary>
		/// format is not set here, so it stays at its zero value, text.
		/// </summary>
		public ZEmail() {
			id = "";
			participants = new List<Participant>();
			subject = "";
			html = "";
			text = "";
			attachments = new List<Attachment>();
			priority = EmailPriority.normal;
		}

		/// <summary>
		/// Only an empty html string counts as having no HTML body.
		/// </summary>
		public bool hasHTML() {
			return html != "";
		}
	}
}

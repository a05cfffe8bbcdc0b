using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Z_Notifier.Classes;
using Z_Notifier.Lib;

namespace Z_Notifier.Forms {
	/// <summary>
	/// Writes a message: From (the account's personalities), To/Cc/Bcc completed from the
	/// contacts, subject, body with the default signature, priority and attachments. Send waits
	/// the undo delay first when it is enabled; Save draft keeps updating the same draft.
	/// </summary>
	public class frmCompose : Form {
		private ComboBox cmbFrom = new ComboBox { Name = "cmbFrom", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "completeName" };
		private TextBox txtTo = new TextBox { Name = "txtTo" };
		private TextBox txtCc = new TextBox { Name = "txtCc" };
		private TextBox txtBcc = new TextBox { Name = "txtBcc" };
		private TextBox txtSubject = new TextBox { Name = "txtSubject" };
		private ComboBox cmbPriority = new ComboBox { Name = "cmbPriority", DropDownStyle = ComboBoxStyle.DropDownList };
		private TextBox txtBody = new TextBox { Name = "txtBody", Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical };
		private ListBox lstAttachments = new ListBox { Name = "lstAttachments", IntegralHeight = false };
		private ListBox lstSuggest = new ListBox { Name = "lstSuggest", Visible = false, DisplayMember = "completeName", IntegralHeight = false };
		private Button btnAttach = new Button { Name = "btnAttach" };
		private Button btnSend = new Button { Name = "btnSend" };
		private Button btnSaveDraft = new Button { Name = "btnSaveDraft" };
		private Button btnCancelUpload = new Button { Name = "btnCancelUpload", Visible = false };
		private Button btnUndo = new Button { Name = "btnUndo", Visible = false };
		private RadProgressBar prbUpload = new RadProgressBar { Name = "prbUpload", Visible = false };
		private Label lblUndo = new Label { Name = "lblUndo", Visible = false, TextAlign = ContentAlignment.MiddleLeft };
		private Timer tmrUndo = new Timer { Interval = 1000 };

		/// <summary>
		/// The message as last built from the fields; id is the saved draft's, and attachments
		/// are the uploaded files (saved ones are parts of that draft).
		/// </summary>
		private ZEmail email = new ZEmail();
		/// <summary>
		/// Local files attached but not uploaded yet.
		/// </summary>
		private List<string> files = new List<string>();
		/// <summary>
		/// The address box the suggestion list belongs to.
		/// </summary>
		private TextBox suggestFor = null;
		private int undoLeft = 0;
		private bool uploading = false;

		/// <summary>An empty new message.</summary>
		public frmCompose() : this("", "", "", "", "", new string[0]) {
		}

		private frmCompose(string to, string cc, string bcc, string subject, string body, IEnumerable<string> paths) {
			loadCache();
			Text = ZN.getString("composeTitle");
			Icon = Properties.Resources.trayIcon;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(640, 520);
			MinimumSize = new Size(520, 420);

			addRow("composeFrom", cmbFrom, 12, 540);
			addRow("composeTo", txtTo, 40, 540);
			addRow("composeCc", txtCc, 68, 540);
			addRow("composeBcc", txtBcc, 96, 540);
			addRow("composeSubject", txtSubject, 124, 340);
			Controls.Add(new Label { Text = ZN.getString("composePriority"), Location = new Point(436, 127), Size = new Size(96, 20), TextAlign = ContentAlignment.TopRight, Anchor = AnchorStyles.Top | AnchorStyles.Right });
			cmbPriority.SetBounds(538, 124, 90, 22);
			cmbPriority.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			txtBody.SetBounds(12, 154, 616, 256);
			txtBody.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lstAttachments.SetBounds(12, 418, 504, 56);
			lstAttachments.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			Controls.AddRange(new Control[] { cmbPriority, txtBody, lstAttachments });
			setButton(btnAttach, "composeAttach", 522, 418, 106);
			prbUpload.SetBounds(12, 484, 320, 26);
			prbUpload.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lblUndo.SetBounds(12, 484, 320, 26);
			lblUndo.Anchor = prbUpload.Anchor;
			setButton(btnCancelUpload, "btnCancel", 338, 484, 82);
			setButton(btnUndo, "composeUndo", 338, 484, 82);
			setButton(btnSaveDraft, "composeSaveDraft", 426, 484, 96);
			setButton(btnSend, "composeSend", 528, 484, 100);
			Controls.AddRange(new Control[] { prbUpload, lblUndo, lstSuggest });
			lstSuggest.BringToFront();

			cmbFrom.Items.AddRange(ZN.personalities.OrderByDescending(p => p.isDefault).Cast<object>().ToArray());
			if (cmbFrom.Items.Count > 0) cmbFrom.SelectedIndex = 0;
			cmbPriority.Items.AddRange(new object[] { ZN.getString("composePriorityHigh"), ZN.getString("composePriorityNormal"), ZN.getString("composePriorityLow") });
			cmbPriority.SelectedIndex = (int)EmailPriority.normal;

			txtTo.Text = to;
			txtCc.Text = cc;
			txtBcc.Text = bcc;
			txtSubject.Text = subject;
			string signature = defaultSignature();
			body = body.Replace("\r\n", "\n").Replace("\n", "\r\n");
			txtBody.Text = signature == "" ? body : body + "\r\n\r\n" + signature;
			addFiles(paths);

			foreach (TextBox box in new[] { txtTo, txtCc, txtBcc }) {
				TextBox field = box;
				field.TextChanged += (s, e) => showSuggestions(field);
				field.KeyDown += (s, e) => suggestionKey(e);
				field.Leave += (s, e) => {
					if (!lstSuggest.Bounds.Contains(PointToClient(Cursor.Position))) lstSuggest.Visible = false;
				};
			}
			lstSuggest.Click += (s, e) => pickSuggestion();
			btnAttach.Click += (s, e) => {
				using (OpenFileDialog dialog = new OpenFileDialog { Multiselect = true }) {
					if (dialog.ShowDialog(this) == DialogResult.OK) addFiles(dialog.FileNames);
				}
			};
			btnCancelUpload.Click += (s, e) => ZN.zimbra.cancelUpload = true;
			btnSend.Click += (s, e) => send();
			btnSaveDraft.Click += (s, e) => saveDraft();
			btnUndo.Click += (s, e) => stopUndo();
			tmrUndo.Tick += (s, e) => undoTick();
			FormClosing += (s, e) => e.Cancel = uploading;
			FormClosed += (s, e) => tmrUndo.Dispose();
		}

		/// <summary>A message from the program's arguments: a mailto URL, or files to attach.</summary>
		public static frmCompose fromArgs(string[] args) {
			if (args.Length > 0 && args[0].StartsWith("mailto:", StringComparison.OrdinalIgnoreCase)) {
				Dictionary<string, string> fields = parseMailto(args[0]);
				return new frmCompose(fields["to"], fields["cc"], fields["bcc"], fields["subject"], fields["body"], new string[0]);
			}
			return new frmCompose("", "", "", "", "", args.Where(File.Exists));
		}

		/// <summary>A message from a template; null when the user cancels the tag values.</summary>
		public static frmCompose fromTemplate(ZMessage template) {
			ZEmail msg = ZN.zimbra.getMsg(template.id);
			string subject = msg.subject != "" ? msg.subject : template.subject;
			string body = msg.text != "" ? msg.text : htmlToText(msg.html);
			Dictionary<string, string> values = askTags(TemplateParser.extractTags(subject + "\n" + body));
			if (values == null) return null;
			return new frmCompose("", "", "", TemplateParser.replaceTags(subject, values), TemplateParser.replaceTags(body, values), new string[0]);
		}

		/// <summary>
		/// Prefs, signatures, personalities and contacts (own and GAL, an address once) are read
		/// from the server only the first time.
		/// </summary>
		private static void loadCache() {
			if (ZN.userPrefs == null) ZN.userPrefs = ZN.zimbra.getPrefs();
			if (ZN.userSignatures == null) ZN.userSignatures = ZN.zimbra.getSignatures();
			if (ZN.personalities == null) ZN.personalities = ZN.zimbra.getAllPersonalities();
			if (ZN.contacts == null) {
				List<Contact> contacts = ZN.zimbra.getAllContacts();
				contacts.AddRange(ZN.zimbra.getAllGalContacts().Where(g => !contacts.Any(c => c.email == g.email)).ToList());
				ZN.contacts = contacts;
			}
		}

		private void addRow(string key, Control field, int y, int width) {
			Controls.Add(new Label { Text = ZN.getString(key), Location = new Point(12, y + 3), Size = new Size(72, 20) });
			field.SetBounds(88, y, width, 22);
			field.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(field);
		}

		private void setButton(Button button, string key, int x, int y, int width) {
			button.Text = ZN.getString(key);
			button.SetBounds(x, y, width, 26);
			button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.Add(button);
		}

		/// <summary>
		/// The default signature (pref zimbraPrefDefaultSignatureId) as plain text; "" without one.
		/// </summary>
		private static string defaultSignature() {
			string id;
			Signature signature;
			if (!ZN.userPrefs.TryGetValue("zimbraPrefDefaultSignatureId", out id) || !ZN.userSignatures.TryGetValue(id, out signature)) return "";
			return signature.type == "text/html" ? htmlToText(signature.content) : signature.content;
		}

		/// <summary>
		/// Line breaks for br, p and div ends, other tags dropped, entities decoded.
		/// </summary>
		internal static string htmlToText(string html) {
			string text = Regex.Replace(html ?? "", @"<br\s*/?>|</p>|</div>", "\r\n", RegexOptions.IgnoreCase);
			return WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", "")).Trim();
		}

		/// <summary>
		/// The HTML part: the text, encoded, in a div with the prefs' default font family, size
		/// and color.
		/// </summary>
		internal static string toHtml(string text, Dictionary<string, string> prefs) {
			string style = "font-family: " + prefs["zimbraPrefHtmlEditorDefaultFontFamily"] + "; font-size: " + prefs["zimbraPrefHtmlEditorDefaultFontSize"] + "; color: " + prefs["zimbraPrefHtmlEditorDefaultFontColor"];
			return "<div style=\"" + WebUtility.HtmlEncode(style) + "\">" + WebUtility.HtmlEncode(text).Replace("\r\n", "<br>").Replace("\n", "<br>") + "</div>";
		}

		/// <summary>
		/// The fields of a mailto URL (to, cc, bcc, subject, body; "" when absent), percent-decoded.
		/// Addresses given twice (path and to=, or two cc=) are joined with ", "; the body's line
		/// breaks become \r\n.
		/// </summary>
		internal static Dictionary<string, string> parseMailto(string url) {
			Dictionary<string, string> fields = new Dictionary<string, string> { { "to", "" }, { "cc", "" }, { "bcc", "" }, { "subject", "" }, { "body", "" } };
			string rest = url.Substring(url.IndexOf(':') + 1);
			int query = rest.IndexOf('?');
			List<string> pairs = new List<string> { "to=" + (query < 0 ? rest : rest.Substring(0, query)) };
			if (query >= 0) pairs.AddRange(rest.Substring(query + 1).Split('&'));
			foreach (string pair in pairs) {
				int eq = pair.IndexOf('=');
				string key = eq > 0 ? pair.Substring(0, eq).ToLowerInvariant() : "";
				string value = eq > 0 ? Uri.UnescapeDataString(pair.Substring(eq + 1)) : "";
				if (!fields.ContainsKey(key) || value == "") continue;
				bool address = key == "to" || key == "cc" || key == "bcc";
				fields[key] = address && fields[key] != "" ? fields[key] + ", " + value : value;
			}
			fields["body"] = fields["body"].Replace("\r\n", "\n").Replace("\n", "\r\n");
			return fields;
		}

		/// <summary>
		/// Positions of the separators (; or ,) outside double quotes, so "Doe, John"&lt;j@x&gt;
		/// stays one address.
		/// </summary>
		private static List<int> separators(string text) {
			List<int> found = new List<int>();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++) {
				if (text[i] == '"') quoted = !quoted;
				else if (!quoted && (text[i] == ';' || text[i] == ',')) found.Add(i);
			}
			return found;
		}

		internal static List<string> splitAddresses(string text) {
			List<string> addresses = new List<string>();
			int start = 0;
			foreach (int end in separators(text).Concat(new[] { text.Length })) {
				string address = text.Substring(start, end - start).Trim();
				if (address != "") addresses.Add(address);
				start = end + 1;
			}
			return addresses;
		}

		/// <summary>
		/// One address as "Name"&lt;addr&gt;, Name &lt;addr&gt; or addr alone (no display name).
		/// </summary>
		internal static Participant parseAddress(string text, ParticipantType type) {
			Match m = Regex.Match(text, "^\\s*\"?([^\"<]*?)\"?\\s*<([^>]+)>\\s*$");
			if (m.Success) return new Participant(m.Groups[2].Value.Trim(), m.Groups[1].Value.Trim(), type);
			return new Participant(text.Trim(), "", type);
		}

		/// <summary>
		/// f is the chosen personality (its fromDisplay, else its name); an "on behalf of"
		/// personality adds s with the account's own address; then t, c and b from the fields.
		/// </summary>
		internal static List<Participant> buildParticipants(Personality from, string ownAddress, string ownDisplay, string to, string cc, string bcc) {
			List<Participant> participants = new List<Participant>();
			participants.Add(new Participant(from.email, !String.IsNullOrEmpty(from.fromDisplay) ? from.fromDisplay : from.name ?? "", ParticipantType.f));
			if (from.type == PersonalityType.DelegatedAccount || from.type == PersonalityType.DelegatedDList)
				participants.Add(new Participant(ownAddress, ownDisplay, ParticipantType.s));
			participants.AddRange(splitAddresses(to).Select(a => parseAddress(a, ParticipantType.t)));
			participants.AddRange(splitAddresses(cc).Select(a => parseAddress(a, ParticipantType.c)));
			participants.AddRange(splitAddresses(bcc).Select(a => parseAddress(a, ParticipantType.b)));
			return participants;
		}

		/// <summary>
		/// Seconds a send waits for Undo: undoSendSeconds when undo is enabled, else 0 (at once).
		/// </summary>
		internal static int undoSeconds(Config config) {
			return config.undoSendEnabled && config.undoSendSeconds > 0 ? config.undoSendSeconds : 0;
		}

		/// <summary>
		/// After a draft save the server holds the new uploads first, then the parts it already
		/// had, as parts 2, 3, ...; the list takes that order and every attachment becomes a
		/// saved part of the draft.
		/// </summary>
		internal static void markSaved(List<Attachment> attachments) {
			List<Attachment> order = attachments.Where(a => !a.saved).Concat(attachments.Where(a => a.saved)).ToList();
			attachments.Clear();
			for (int i = 0; i < order.Count; i++) {
				order[i].part = i + 2;
				order[i].saved = true;
				attachments.Add(order[i]);
			}
		}

		/// <summary>
		/// Contacts whose completeName contains the address being typed (after the last
		/// separator), ignoring case; none while it is empty.
		/// </summary>
		internal static IEnumerable<Contact> suggest(string text, List<Contact> contacts) {
			string typed = text.Substring(separators(text).DefaultIfEmpty(-1).Last() + 1).Trim().ToLowerInvariant();
			if (typed == "") return Enumerable.Empty<Contact>();
			return contacts.Where(c => c.completeName.ToLowerInvariant().Contains(typed));
		}

		/// <summary>
		/// The text with the address being typed replaced by completeName and a "; " after it.
		/// </summary>
		internal static string completeAddress(string text, string completeName) {
			int last = separators(text).DefaultIfEmpty(-1).Last();
			return (last < 0 ? "" : text.Substring(0, last + 1) + " ") + completeName + "; ";
		}

		private void showSuggestions(TextBox box) {
			List<Contact> found = suggest(box.Text, ZN.contacts).Take(8).ToList();
			lstSuggest.Visible = found.Count > 0;
			if (found.Count == 0) return;
			suggestFor = box;
			lstSuggest.Items.Clear();
			lstSuggest.Items.AddRange(found.Cast<object>().ToArray());
			lstSuggest.SelectedIndex = 0;
			lstSuggest.SetBounds(box.Left, box.Bottom, box.Width, lstSuggest.ItemHeight * found.Count + 6);
		}

		private void suggestionKey(KeyEventArgs e) {
			if (!lstSuggest.Visible) return;
			if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up) {
				int i = lstSuggest.SelectedIndex + (e.KeyCode == Keys.Down ? 1 : -1);
				lstSuggest.SelectedIndex = Math.Max(0, Math.Min(lstSuggest.Items.Count - 1, i));
			} else if (e.KeyCode == Keys.Enter) {
				pickSuggestion();
			} else if (e.KeyCode == Keys.Escape) {
				lstSuggest.Visible = false;
			} else {
				return;
			}
			e.Handled = e.SuppressKeyPress = true;
		}

		private void pickSuggestion() {
			Contact contact = lstSuggest.SelectedItem as Contact;
			lstSuggest.Visible = false;
			if (contact == null || suggestFor == null) return;
			suggestFor.Text = completeAddress(suggestFor.Text, contact.completeName);
			suggestFor.Focus();
			suggestFor.SelectionStart = suggestFor.Text.Length;
		}

		/// <summary>
		/// Adds local files to attach; they are uploaded on the next send or save.
		/// </summary>
		internal void addFiles(IEnumerable<string> paths) {
			files.AddRange(paths);
			lstAttachments.Items.Clear();
			foreach (Attachment att in email.attachments) lstAttachments.Items.Add(Path.GetFileName(att.originalPath));
			foreach (string file in files) lstAttachments.Items.Add(Path.GetFileName(file));
		}

		/// <summary>
		/// Every input is disabled while an upload or the undo delay runs.
		/// </summary>
		private void setBusy(bool busy) {
			lstSuggest.Visible = false;
			foreach (Control control in Controls)
				if (control != btnCancelUpload && control != btnUndo && control != prbUpload && control != lblUndo) control.Enabled = !busy;
		}

		private void buildEmail() {
			string ownDisplay = ZN.userPrefs["zimbraPrefFromDisplay"];
			Personality from = cmbFrom.SelectedItem as Personality ?? new Personality("", "", ZN.zimbra.username, ownDisplay, PersonalityType.Default);
			email.participants = buildParticipants(from, ZN.zimbra.username, ownDisplay, txtTo.Text, txtCc.Text, txtBcc.Text);
			email.subject = txtSubject.Text;
			email.text = txtBody.Text;
			email.format = ZN.userPrefs["zimbraPrefComposeFormat"] == "html" ? EmailFormat.HTML : EmailFormat.text;
			email.html = email.format == EmailFormat.HTML ? toHtml(txtBody.Text, ZN.userPrefs) : "";
			email.priority = (EmailPriority)cmbPriority.SelectedIndex;
		}

		/// <summary>
		/// Uploads the files not uploaded yet, with the progress bar and Cancel shown. False when
		/// one fails (a message, unless the user cancelled); the files done stay uploaded.
		/// </summary>
		private bool uploadFiles() {
			if (files.Count == 0) return true;
			long totalBytes = 0;
			int nFiles = files.Count;
			string failed = null;
			ZN.zimbra.cancelUpload = false;
			uploading = true;
			setBusy(true);
			prbUpload.Value1 = prbUpload.Value2 = 0;
			prbUpload.Text = "";
			prbUpload.Visible = btnCancelUpload.Visible = true;
			for (int i = 0; i < nFiles && failed == null && !ZN.zimbra.cancelUpload; i++) {
				if (ZN.zimbra.uploadFile(files[0], email, ref totalBytes, prbUpload, email.attachments, i, nFiles)) files.RemoveAt(0);
				else failed = files[0];
			}
			prbUpload.Visible = btnCancelUpload.Visible = false;
			setBusy(false);
			uploading = false;
			addFiles(new string[0]);
			if (failed != null && !ZN.zimbra.cancelUpload)
				MessageBox.Show(ZN.getString("composeUploadError") + " " + Path.GetFileName(failed), ZN.getString("error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			return files.Count == 0;
		}

		private void send() {
			buildEmail();
			if (!email.participants.Any(p => p.type == ParticipantType.t || p.type == ParticipantType.c || p.type == ParticipantType.b)) {
				MessageBox.Show(ZN.getString("composeNoRecipient"), ZN.getString("warning"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			if (!uploadFiles()) return;
			undoLeft = undoSeconds(ZN.config);
			if (undoLeft == 0) {
				sendNow();
				return;
			}
			setBusy(true);
			lblUndo.Text = String.Format(ZN.getString("composeSendingIn"), undoLeft);
			lblUndo.Visible = btnUndo.Visible = true;
			tmrUndo.Start();
		}

		private void undoTick() {
			undoLeft--;
			lblUndo.Text = String.Format(ZN.getString("composeSendingIn"), undoLeft);
			if (undoLeft > 0) return;
			stopUndo();
			sendNow();
		}

		/// <summary>
		/// Ends the undo delay (Undo, or the delay is over): the message is editable again.
		/// </summary>
		private void stopUndo() {
			tmrUndo.Stop();
			lblUndo.Visible = btnUndo.Visible = false;
			setBusy(false);
		}

		/// <summary>
		/// Sends the built message; on success the attached local files are deleted (with
		/// deleteTmpFiles) and the form closes.
		/// </summary>
		private void sendNow() {
			if (!ZN.zimbra.sendMsg(email)) {
				MessageBox.Show(ZN.getString("composeSendError"), ZN.getString("error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			if (ZN.config.deleteTmpFiles) {
				foreach (Attachment att in email.attachments.Where(a => File.Exists(a.originalPath))) {
					try {
						File.Delete(att.originalPath);
					} catch (Exception) {
					}
				}
			}
			Close();
		}

		/// <summary>
		/// Saves the draft (the same one again once it has an id); with openDraft it opens in
		/// webmail and the form closes.
		/// </summary>
		private void saveDraft() {
			buildEmail();
			if (!uploadFiles()) return;
			string id = ZN.zimbra.saveDraft(email);
			if (id == "") {
				MessageBox.Show(ZN.getString("composeDraftError"), ZN.getString("error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			email.id = id;
			markSaved(email.attachments);
			if (ZN.config.openDraft) {
				ZN.openWebmail("&app=mail&id=" + id);
				Close();
			} else {
				MessageBox.Show(ZN.getString("composeDraftSaved"), ZN.getString("info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Asks a value for each tag; null when cancelled, empty when there are no tags.
		/// </summary>
		private static Dictionary<string, string> askTags(HashSet<string> tags) {
			Dictionary<string, string> values = new Dictionary<string, string>();
			if (tags.Count == 0) return values;
			using (Form dialog = new Form()) {
				dialog.Name = "frmTemplateFields";
				dialog.Text = ZN.getString("composeTemplateFields");
				dialog.Icon = Properties.Resources.trayIcon;
				dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
				dialog.StartPosition = FormStartPosition.CenterScreen;
				dialog.MaximizeBox = dialog.MinimizeBox = false;
				dialog.ClientSize = new Size(320, 28 * tags.Count + 54);
				int y = 12;
				foreach (string tag in tags) {
					dialog.Controls.Add(new Label { Text = tag, Location = new Point(12, y + 3), Size = new Size(100, 20) });
					dialog.Controls.Add(new TextBox { Name = "txt_" + tag, Location = new Point(118, y), Size = new Size(190, 20) });
					y += 28;
				}
				Button btnOk = new Button { Name = "btnOk", Text = ZN.getString("btnOk"), Location = new Point(152, y + 6), Size = new Size(75, 26), DialogResult = DialogResult.OK };
				Button btnCancel = new Button { Name = "btnCancel", Text = ZN.getString("btnCancel"), Location = new Point(233, y + 6), Size = new Size(75, 26), DialogResult = DialogResult.Cancel };
				dialog.Controls.AddRange(new Control[] { btnOk, btnCancel });
				dialog.AcceptButton = btnOk;
				dialog.CancelButton = btnCancel;
				if (dialog.ShowDialog() != DialogResult.OK) return null;
				foreach (string tag in tags) values[tag] = dialog.Controls["txt_" + tag].Text;
			}
			return values;
		}
	}
}

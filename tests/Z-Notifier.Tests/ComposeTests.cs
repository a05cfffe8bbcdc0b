using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Xunit;
using Z_Notifier.Classes;
using Z_Notifier.Forms;

namespace Z_Notifier.Tests {
	/// <summary>
	/// The compose form against the stand-in (mailto, sending with attachments, undo, refusal,
	/// drafts, templates, completion) and its rules: mailto parsing, participants, undo delay.
	/// </summary>
	public class ComposeTests {
		private const string Boss = "boss@example.test";

		/// <summary>A fresh start signed in as user@example.test, with ZN's caches empty.</summary>
		private static void signIn(Action<Config> configure = null) {
			TestEnv.Reset(configure);
			ZN.zimbra = TestEnv.SignIn();
			// Nulling these caches keeps values cached during an earlier test out of this one.
			ZN.userPrefs = null;
			ZN.userSignatures = null;
			ZN.personalities = null;
			ZN.contacts = null;
		}

		private static string unique(string what) {
			return what + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		private static string tempFile(string name, string content) {
			// A new directory per call lets the file keep the exact name the test checks, such as
			// report.csv, without clashing with an earlier run.
			string dir = Path.Combine(Path.GetTempPath(), "compose-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, name), content);
			return Path.Combine(dir, name);
		}

		/// <summary>The message with this subject in the user's folder (Inbox: unread only).</summary>
		private static ZMessage find(string user, string subject, string folder = "2") {
			Zimbra z = TestEnv.SignIn(user);
			// Folder "2" is searched for unread messages only and other folders for all messages;
			// SingleOrDefault gives null while nothing has arrived and throws if two messages
			// share the subject.
			List<ZMessage> found = folder == "2" ? z.searchUnreadMessage(200, 0, new[] { folder }) : z.searchMessage(200, 0, new[] { folder }, false);
			return found.SingleOrDefault(m => m.subject == subject);
		}

		private static string download(string user, string id, int part) {
			using (WebClient client = new WebClient()) {
				// The user's auth token goes in the ZM_AUTH_TOKEN cookie; the tests read
				// attachments as part 2.
				client.Headers.Add(HttpRequestHeader.Cookie, "ZM_AUTH_TOKEN=" + TestEnv.SignIn(user).zmAuthToken);
				return client.DownloadString(TestEnv.Server.BaseUrl + "service/home/~/?id=" + id + "&part=" + part);
			}
		}

		private static void type(Form form, string box, string text) {
			TestEnv.Find<TextBox>(form, box).Text = text;
		}

		private static void click(Form form, string button) {
			TestEnv.Find<Button>(form, button).PerformClick();
		}

		/// <summary>Runs the UI thread's messages for ms milliseconds.</summary>
		private static void pump(int ms) {
			// Sleeping 20 ms between DoEvents calls keeps this thread's queued messages flowing
			// while the test waits.
			for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(20)) Application.DoEvents();
		}

		[Fact]
		public void aMailtoUrlOpensTheMessageFilled() {
			signIn();
			TestEnv.Ui(() => {
				frmCompose f = frmCompose.fromArgs(new[] { "mailto:boss@example.test,carol@partner.test?cc=shared@example.test&subject=Hi%20there&body=Line%201%0D%0ALine%202" });
				f.Show();
				Assert.Equal("boss@example.test,carol@partner.test", TestEnv.Find<TextBox>(f, "txtTo").Text);
				Assert.Equal("shared@example.test", TestEnv.Find<TextBox>(f, "txtCc").Text);
				Assert.Equal("Hi there", TestEnv.Find<TextBox>(f, "txtSubject").Text);
				// %0D%0A decodes to a line break, and the account's default signature follows the
				// body after a blank line and a -- line.
				Assert.Equal("Line 1\r\nLine 2\r\n\r\n--\r\nTest User, Example Ltd", TestEnv.Find<TextBox>(f, "txtBody").Text);
				Assert.Equal(PersonalityType.Default, ((Personality)TestEnv.Find<ComboBox>(f, "cmbFrom").SelectedItem).type);
				f.Close();
			});
		}

		[Fact]
		public void sendingDeliversUnreadToTheLocalRecipientWithTheAttachment() {
			signIn();
			string subject = unique("Mailto send");
			string file = tempFile("notes.txt", "attached notes");
			TestEnv.Ui(() => {
				frmCompose f = frmCompose.fromArgs(new[] { "mailto:boss@example.test,carol@partner.test?subject=" + Uri.EscapeDataString(subject) + "&body=Hello" });
				f.Show();
				f.addFiles(new[] { file });
				click(f, "btnSend");
				// With undo off, the send finishes inside the click, so the form is already
				// disposed here.
				Assert.True(f.IsDisposed);
			});
			ZMessage m = find(Boss, subject);
			Assert.Equal("attached notes", download(Boss, m.id, 2));
			ZEmail full = TestEnv.SignIn(Boss).getMsg(m.id);
			Assert.StartsWith("Hello", full.text);
			Assert.Contains("font-family: arial,helvetica,sans-serif", full.html);
			// deleteTmpFiles is not set in this test, so the attached file stays; compare the
			// argument-file test.
			Assert.True(File.Exists(file));
		}

		[Fact]
		public void withUndoTheSendWaitsAndUndoStopsIt() {
			signIn(c => { c.undoSendEnabled = true; c.undoSendSeconds = 2; });
			string subject = unique("Undo");
			TestEnv.Ui(() => {
				frmCompose f = new frmCompose();
				f.Show();
				type(f, "txtTo", Boss);
				type(f, "txtSubject", subject);
				click(f, "btnSend");
				// Undo is set to 2 s. After 1 s nothing has been delivered and Undo shows. After
				// Undo and 2.5 s more, still nothing is sent and Send is enabled. The second send,
				// given 3 s, closes the form and delivers.
				pump(1000);
				Assert.True(TestEnv.Find<Button>(f, "btnUndo").Visible);
				Assert.Null(find(Boss, subject));
				click(f, "btnUndo");
				pump(2500);
				Assert.False(f.IsDisposed);
				Assert.True(TestEnv.Find<Button>(f, "btnSend").Enabled);
				Assert.Null(find(Boss, subject));
				click(f, "btnSend");
				pump(3000);
				Assert.True(f.IsDisposed);
			});
			Assert.NotNull(find(Boss, subject));
		}

		[Fact]
		public void aFilePassedAsArgumentIsUploadedWithProgressAndDeletedAfterSending() {
			signIn(c => c.deleteTmpFiles = true);
			string subject = unique("File");
			string file = tempFile("report.csv", "a,b\n1,2\n");
			string progress = null;
			bool shown = false;
			TestEnv.Ui(() => {
				frmCompose f = frmCompose.fromArgs(new[] { file });
				f.Show();
				Assert.Equal("report.csv", TestEnv.Find<ListBox>(f, "lstAttachments").Items[0]);
				RadProgressBar bar = TestEnv.Find<RadProgressBar>(f, "prbUpload");
				// The handler records text and visibility at each change, because Ui returns only
				// after the send, when the bar may look different.
				bar.TextChanged += (s, e) => { progress = bar.Text; shown = bar.Visible; };
				type(f, "txtTo", Boss);
				type(f, "txtSubject", subject);
				click(f, "btnSend");
			});
			Assert.True(shown);
			Assert.Contains(ZN.getString("bytesLoaded"), progress);
			Assert.Equal("a,b\n1,2\n", download(Boss, find(Boss, subject).id, 2));
			// With deleteTmpFiles on, the file passed as an argument is removed once the message
			// is sent.
			Assert.False(File.Exists(file));
		}

		[Fact]
		public void anEmptyToShowsTheRefusalAndKeepsTheMessage() {
			signIn();
			List<string> texts = TestEnv.Ui(() => {
				frmCompose f = new frmCompose();
				f.Show();
				type(f, "txtSubject", "Nobody");
				click(f, "btnSend");
				Assert.False(f.IsDisposed);
				f.Close();
			});
			// Exactly one message text was collected, the no-recipient refusal, and the form
			// stayed open.
			Assert.Equal(new[] { ZN.getString("composeNoRecipient") }, texts);
		}

		[Fact]
		public void aDraftSavedTwiceIsOneDraftAndSendsWithItsAttachment() {
			signIn();
			string subject = unique("Draft");
			string file = tempFile("draft.txt", "draft attachment");
			List<string> texts = TestEnv.Ui(() => {
				frmCompose f = frmCompose.fromArgs(new[] { file });
				f.Show();
				type(f, "txtTo", Boss);
				type(f, "txtSubject", subject + " v1");
				click(f, "btnSaveDraft");
				type(f, "txtSubject", subject);
				click(f, "btnSaveDraft");
				// Both saved subjects match StartsWith(subject), so Single proves the second save
				// replaced the first draft instead of adding one.
				List<ZMessage> drafts = TestEnv.SignIn().searchMessage(200, 0, new[] { "6" }, false).Where(m => m.subject.StartsWith(subject)).ToList();
				Assert.Equal(subject, drafts.Single().subject);
				Assert.Equal("draft attachment", download("user@example.test", drafts[0].id, 2));
				click(f, "btnSend");
				Assert.True(f.IsDisposed);
			});
			Assert.Equal(new[] { ZN.getString("composeDraftSaved"), ZN.getString("composeDraftSaved") }, texts);
			Assert.Null(find("user@example.test", subject, "6"));
			Assert.Equal("draft attachment", download(Boss, find(Boss, subject).id, 2));
		}

		[Fact]
		public void aTemplateAsksForItsTagsAndTheSentMessageCarriesThem() {
			signIn();
			// The template in folder 258 has a ${name} placeholder in its subject, so the sent
			// subject becomes "Hello " plus the typed name.
			ZMessage template = ZN.zimbra.searchTemplateMessages(25, 0, "258").Single(m => m.subject == "Hello ${name}");
			string name = unique("Ada");
			List<string> asked = null;
			TestEnv.Ui(() => {
				frmCompose f = frmCompose.fromTemplate(template);
				f.Show();
				type(f, "txtTo", Boss);
				click(f, "btnSend");
			}, form => {
				// Any other form shown is the tag dialog, with one txt_ box per tag; the test
				// expects txt_name, then txt_order.
				if (form is frmCompose) return;
				asked = form.Controls.OfType<TextBox>().Select(t => t.Name).ToList();
				type(form, "txt_name", name);
				type(form, "txt_order", "42");
				click(form, "btnOk");
			});
			Assert.Equal(new[] { "txt_name", "txt_order" }, asked);
			ZEmail sent = TestEnv.SignIn(Boss).getMsg(find(Boss, "Hello " + name).id);
			Assert.StartsWith("Dear " + name + ", thank you for your order 42.", sent.text);
		}

		[Fact]
		public void typingAnAddressSuggestsContactsAndPickingCompletesIt() {
			signIn();
			TestEnv.Ui(() => {
				frmCompose f = new frmCompose();
				f.Show();
				type(f, "txtTo", "bob@partner.test, carol");
				ListBox list = TestEnv.Find<ListBox>(f, "lstSuggest");
				Assert.True(list.Visible);
				// Only the text after the last comma, "carol", is matched against contacts, and
				// the selected suggestion shows the quoted full form.
				Assert.Equal("\"Carol Partner\"<carol@partner.test>", ((Contact)list.SelectedItem).completeName);
				f.Close();
			});
			Assert.Equal("bob@partner.test, \"Anderson, Alice\"<alice@partner.test>; ", frmCompose.completeAddress("bob@partner.test, ali", "\"Anderson, Alice\"<alice@partner.test>"));
		}

		[Fact]
		public void mailtoParsingDecodesEveryField() {
			Dictionary<string, string> f = frmCompose.parseMailto("mailto:a@x.test,b@x.test?cc=c@x.test&subject=Hi%20there&body=Line%0ANext&bcc=d@x.test&cc=e@x.test");
			Assert.Equal("a@x.test,b@x.test", f["to"]);
			// Repeated cc values join with ", ", to keeps its commas as written, and %0A becomes
			// \r\n.
			Assert.Equal("c@x.test, e@x.test", f["cc"]);
			Assert.Equal("d@x.test", f["bcc"]);
			Assert.Equal("Hi there", f["subject"]);
			Assert.Equal("Line\r\nNext", f["body"]);
			// Scheme and keys match in any case, To comes from the query when the path is empty,
			// %C3%A9 decodes as UTF-8, and a missing body gives "".
			Dictionary<string, string> g = frmCompose.parseMailto("MAILTO:?To=z%40x.test&SUBJECT=%C3%A9t%C3%A9");
			Assert.Equal("z@x.test", g["to"]);
			Assert.Equal("été", g["subject"]);
			Assert.Equal("", g["body"]);
		}

		[Fact]
		public void participantsHaveTheirTypesAndOnBehalfAddsTheSender() {
			Func<List<Participant>, string[]> show = list => list.Select(p => p.type + ":" + p.username + ":" + p.displayName).ToArray();
			Personality own = new Personality("1", "Default", "user@example.test", "Test User", PersonalityType.Default);
			// The letters f, t, c and b mark from, to, cc and bcc. Quoted and unquoted "Name
			// <address>" forms give display names, bare addresses give none, and the trailing
			// comma in bcc adds no empty entry.
			Assert.Equal(new[] { "f:user@example.test:Test User", "t:alice@partner.test:Anderson, Alice", "t:bob@partner.test:Bob Brown", "c:c@x.test:", "b:d@x.test:" },
				show(frmCompose.buildParticipants(own, "user@example.test", "Test User", "\"Anderson, Alice\"<alice@partner.test>; Bob Brown <bob@partner.test>", "c@x.test", "d@x.test,")));
			Personality onBehalf = new Personality("sendOnBehalfOf:boss@example.test", "user@example.test on behalf of The Boss", Boss, "", PersonalityType.DelegatedAccount);
			// On behalf of another account, the from entry is that account with the personality's
			// name, and an s entry names the signed-in user as the sender.
			Assert.Equal(new[] { "f:boss@example.test:user@example.test on behalf of The Boss", "s:user@example.test:Test User", "t:carol@partner.test:" },
				show(frmCompose.buildParticipants(onBehalf, "user@example.test", "Test User", "carol@partner.test", "", "")));
			Personality sendAs = new Personality("sendAs:shared@example.test", "Shared Mailbox", "shared@example.test", "", PersonalityType.Account);
			Assert.DoesNotContain(frmCompose.buildParticipants(sendAs, "user@example.test", "Test User", "carol@partner.test", "", ""), p => p.type == ParticipantType.s);
		}

		[Fact]
		public void theUndoDelayIsTheSettingOnlyWhenUndoIsOn() {
			Config config = new Config(true);
			// Trace: with undo off the result is 0 whatever the seconds; with undo on and 7
			// seconds it is 7; with undo on and 0 seconds it is 0.
			Assert.Equal(0, frmCompose.undoSeconds(config));
			config.undoSendEnabled = true;
			config.undoSendSeconds = 7;
			Assert.Equal(7, frmCompose.undoSeconds(config));
			config.undoSendSeconds = 0;
			Assert.Equal(0, frmCompose.undoSeconds(config));
		}
	}
}

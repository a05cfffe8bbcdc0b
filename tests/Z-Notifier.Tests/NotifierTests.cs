/*
 * Runs the notifier's popup form on the UI thread as the program does, against the local test
 * server. Scripted steps poll the form every 200 ms until each passes, then click the tray's exit
 * item. The start helper resets the config and optionally writes the folders file before signing
 * in. That config, the sign-in, the main form and the tray icon are all shared through static ZN
 * fields, so start must come before run. Messages are delivered by signing in as a second account
 * and sending them. The last tests call frmPopup's static new-mail, folder-file and alarm rules
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml.Linq;
using Telerik.WinControls.UI;
using Xunit;
using Z_Notifier.Classes;

namespace Z_Notifier.Tests {
	/// <summary>
	/// The notifier run as Program runs it, against the stand-in; and its new-mail and alarm rules.
	/// </summary>
	public class NotifierTests {
		private static long nowMs() {
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		/// <summary>
		/// A fresh config (polling every second, nothing read before now) signed in as the user.
		/// </summary>
		private static void start(Action<Config> configure = null, string folders = null) {
			// An interval of 1 polls every second. lastRead set to now means only mail delivered
			// after this point counts as new. Auto-close and appointments stay off unless
			// configure turns them on.
			TestEnv.Reset(c => { c.interval = 1; c.lastRead = nowMs(); c.autoClose = false; c.enableAppointments = false; configure?.Invoke(c); });
			if (folders != null) {
				// The folders file holds one BinaryFormatter-serialized string with each id
				// followed by a semicolon, as in 257;.
				using (Stream stream = File.Open(Path.Combine(TestEnv.AppFolder, "folders"), FileMode.Create)) {
					new BinaryFormatter().Serialize(stream, folders);
				}
			}
			ZN.zimbra = TestEnv.SignIn();
		}

		/// <summary>
		/// Runs frmPopup(null) as Program does. Each step runs on the UI thread every 200 ms, with
		/// the ms since it began, until it returns true; then the tray's exit item ends the run.
		/// </summary>
		private static List<string> run(Action<Form> onForm, params Func<long, bool>[] steps) {
			Exception failure = null;
			// TestEnv.Ui returns the message texts shown during the run, and a failed step also
			// quotes them.
			List<string> texts = TestEnv.Ui(() => {
				int i = 0;
				Stopwatch watch = Stopwatch.StartNew();
				// This is a WinForms timer, so every step runs on the UI thread inside
				// Application.Run. Stopping it while a step runs keeps a slow step from being
				// re-entered.
				Timer script = new Timer { Interval = 200 };
				script.Tick += (s, e) => {
					script.Stop();
					try {
						// The watch restarts after each passed step, so every step gets its own 20
						// seconds before the run is abandoned.
						if (watch.ElapsedMilliseconds > 20000) throw new Exception("step " + i + " did not finish");
						if (steps[i](watch.ElapsedMilliseconds)) {
							i++;
							watch.Restart();
						}
					} catch (Exception ex) {
						failure = ex;
						// Jumping i to the end sends a failure to the exit click, so
						// Application.Run still ends and the exception is rethrown once the UI
						// thread returns.
						i = steps.Length;
					}
					if (i == steps.Length) click("mnuExit"); else script.Start();
				};
				// With a null argument list the form starts hidden behind a tray icon, as the
				// first menu test checks.
				ZN.mainForm = new frmPopup(null);
				ZN.mainForm.Show();
				script.Start();
				Application.Run();
			}, onForm);
			if (failure != null) throw new Exception("step failed", failure);
			// The exit item must have hidden the tray icon. The joined texts become the assertion
			// message, so an unexpected message box shows up in the failure.
			Assert.False(ZN.trayIcon.Visible, String.Join("\n", texts));
			return texts;
		}

		private static ToolStripItem item(string name) {
			ToolStripItemCollection items = ZN.trayIcon.ContextMenuStrip.Items;
			// A name is looked up at the top level first, then in every submenu's drop-down.
			// Single throws unless exactly one submenu holds it.
			return items[name] ?? items.OfType<ToolStripMenuItem>().Select(i => i.DropDownItems[name]).Single(i => i != null);
		}

		private static void click(string name) {
			item(name).PerformClick();
		}

		private static void deliver(string subject) {
			Zimbra boss = TestEnv.SignIn("boss@example.test");
			ZEmail mail = new ZEmail { subject = subject, text = "Body of " + subject };
			mail.participants.Add(new Participant("boss@example.test", "The Boss", ParticipantType.f));
			mail.participants.Add(new Participant("user@example.test", "Test User", ParticipantType.t));
			Assert.True(boss.sendMsg(mail));
			System.Threading.Thread.Sleep(20);
		}

		private static string[] rows(string label) {
			// Each child of the messages panel is one row. The label name picks which column is
			// read from every row, in display order.
			return TestEnv.Find<Panel>(ZN.mainForm, "pnlMessages").Controls.Cast<Control>().Select(r => r.Controls[label].Text).ToArray();
		}

		[Fact]
		public void theTrayMenuHasItsItemsAndExitEndsTheProgram() {
			start(c => c.enableTemplate = true, null);
			// The template folder is set after the reset so the template submenu is filled from
			// folder 258.
			ZN.config.templateFolder = "258";
			string[] names = null;
			string[] templates = null;
			run(null, ms => {
				Assert.True(ZN.trayIcon.Visible);
				Assert.False(ZN.mainForm.Visible);
				// Separators and other unnamed items are dropped, so only the named entries and
				// their order are compared.
				names = ZN.trayIcon.ContextMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Name).Where(n => n != "").ToArray();
				templates = ((ToolStripMenuItem)item("tpgTemplate")).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
				return true;
			});
			Assert.Equal(new[] { "mnuOpenWebmail", "mnuNewMessage", "tpgTemplate", "frmSettings", "frmAbout", "mnuExit" }, names);
			Assert.Equal(new[] { "Hello ${name}" }, templates);
		}

		[Fact]
		public void mailDeliveredToAChosenFolderPopsUpOnceNewestFirst() {
			start();
			long lastRead = ZN.config.lastRead;
			bool shownAtStart = true;
			string[] subjects = null, senders = null;
			run(null, ms => {
				shownAtStart = ZN.mainForm.Visible;
				// Four messages are sent, but only the three newest are expected in the rows
				// below.
				for (int i = 1; i <= 4; i++) deliver("Popup " + i);
				return true;
			}, ms => {
				if (!ZN.mainForm.Visible) return false;
				// With a one-second interval the popup has to appear within 1.7 s of the
				// deliveries finishing.
				Assert.True(ms < 1700, "the popup came later than one interval");
				return true;
			}, ms => {
				subjects = rows("lblSubject");
				senders = rows("lblFrom");
				// Closing only hides the popup, as the IsDisposed check shows. The next step then
				// watches 2.5 s of further polls to show the same mail does not pop up again.
				ZN.mainForm.Close();
				Assert.False(ZN.mainForm.IsDisposed);
				return true;
			}, ms => {
				Assert.False(ZN.mainForm.Visible);
				return ms > 2500;
			});
			Assert.False(shownAtStart);
			Assert.Equal(new[] { "Popup 4", "Popup 3", "Popup 2" }, subjects);
			Assert.Equal(new[] { "The Boss", "The Boss", "The Boss" }, senders);
			// A fresh Config reads the saved lastRead, which must have moved past its start value
			// once the mail was shown.
			Assert.True(new Config(false).lastRead > lastRead);
		}

		[Fact]
		public void mailInAFolderNotChosenDoesNotPopUp() {
			start(null, "257;");
			long lastRead = ZN.config.lastRead;
			run(null, ms => {
				deliver("Not for the popup");
				return true;
			}, ms => {
				Assert.False(ZN.mainForm.Visible);
				return ms > 3000;
			});
			// Nothing new was shown, so lastRead is not saved again.
			Assert.Equal(lastRead, ZN.config.lastRead);
		}

		[Fact]
		public void thePopupClosesItselfAfterTheDelay() {
			// lastRead 0 makes all mail new, so the popup shows at the first check. The 60 s
			// interval keeps a second poll from reopening it, leaving the 2 s auto-close to hide
			// it within 1.5 to 3 s.
			start(c => { c.lastRead = 0; c.autoClose = true; c.autoCloseDelay = 2; c.interval = 60; });
			long hiddenAfter = 0;
			run(null, ms => ZN.mainForm.Visible, ms => {
				hiddenAfter = ms;
				return !ZN.mainForm.Visible;
			});
			Assert.InRange(hiddenAfter, 1500, 3000);
		}

		[Fact]
		public void clickingAMessageHandsItsWebmailUrlToTheBrowser() {
			string opened = Path.Combine(TestEnv.AppFolder, "opened.txt");
			string browser = Path.Combine(Path.GetTempPath(), "z-notifier-browser.sh");
			// A shell script stands in for the browser and writes its first argument to a file, so
			// the URL handed to it can be read back.
			File.WriteAllText(browser, "#!/bin/sh\nprintf '%s' \"$1\" > '" + opened + "'\n");
			Process.Start("chmod", "+x " + browser).WaitForExit();
			start(c => { c.lastRead = 0; c.selectedBrowser = browser; });
			string id = null;
			run(null, ms => ZN.mainForm.Visible, ms => {
				Control row = TestEnv.Find<Panel>(ZN.mainForm, "pnlMessages").Controls[0];
				// Row names carry a three-character prefix before the message id.
				id = row.Name.Substring(3);
				// OnClick is protected, so it is invoked by reflection to raise the label's Click
				// as a user's click would.
				typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(row.Controls["lblSubject"], new object[] { EventArgs.Empty });
				return true;
			}, ms => File.Exists(opened) && File.ReadAllText(opened) != "");
			Assert.Equal(ZN.zimbra.webmailUrlAuth + "&app=mail&id=" + id, File.ReadAllText(opened));
			Assert.StartsWith(TestEnv.Server.BaseUrl + "?auth=qp&zauthtoken=", File.ReadAllText(opened));
		}

		[Fact]
		public void anAppointmentWhoseAlarmHasComeShowsItsAlarmOnce() {
			// A stand-in of its own whose "Project review" starts in a minute with a one-minute alarm.
			XDocument data = XDocument.Load(Path.Combine(Path.GetDirectoryName(new Uri(typeof(StandInServer.Server).Assembly.CodeBase).LocalPath), "mailbox.xml"));
			// Appointment 500 is changed in a copy of the mailbox data so it starts in one minute
			// with a one-minute alarm, which makes the alarm due at once.
			XElement review = data.Descendants("appt").First(a => (string)a.Attribute("id") == "500");
			review.SetAttributeValue("startMinutes", "1");
			review.SetAttributeValue("alarmMinutes", "1");
			string file = Path.Combine(Path.GetTempPath(), "z-notifier-alarm.xml");
			data.Save(file);
			// Binding to port 0 lets the system pick a free port. The port is released and given
			// to a separate server, so the shared one keeps its data.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			StandInServer.Server server = new StandInServer.Server(file);
			server.Start(port);
			try {
				start(c => c.enableAppointments = true);
				// The notifier is pointed at this server instead of the one start signed into.
				ZN.zimbra = new Zimbra(false, "127.0.0.1", port, "user@example.test", "secret");
				List<string> alarms = new List<string>();
				run(form => {
					if (form is frmAlarm) alarms.Add(TestEnv.Find<Label>(form, "lblName").Text + "/" + TestEnv.Find<Label>(form, "lblLocation").Text);
				}, ms => ms > 3500);
				// Over 3.5 s of one-second polls the alarm window must appear exactly once,
				// showing the name and the localized location prefix before the room.
				Assert.Equal(new[] { "Project review/" + ZN.getString("alarmLocation") + " Room 101" }, alarms);
			} finally {
				server.Stop();
			}
		}

		[Fact]
		public void withDeveloperOnEachDiagnosticsItemWritesToDebugTxt() {
			start(c => c.developer = true);
			string[] handlers = { "getContacts", "getIdentities", "getSignatures", "getPref", "getQuota", "getFolders", "getEmails", "getAppointments" };
			List<string> texts = run(null, ms => {
				// Each item is named mnuG plus the handler without its leading g, so getQuota
				// becomes mnuGetQuota.
				foreach (string handler in handlers) click("mnuG" + handler.Substring(1));
				return true;
			});
			// Only seven of the eight items show the done message, yet all eight write a success
			// END line to debug.txt.
			Assert.Equal(7, texts.Count(t => t == "Done. Please read debug.txt"));
			string debug = File.ReadAllText(Path.Combine(TestEnv.AppFolder, "debug.txt"));
			foreach (string handler in handlers) Assert.Contains("[BEGIN] " + handler, debug);
			Assert.Equal(8, debug.Split('\n').Count(l => l.Contains("[END] Success")));
		}

		[Fact]
		public void theSettingsOpenedFromTheTrayShowTheTreesCheckedAsSaved() {
			start(c => c.interval = 60, "257;");
			List<string> mail = null, calendars = null;
			run(form => {
				if (!(form is FrmSettings)) return;
				mail = TestEnv.Find<RadTreeView>(form, "rtvFoldersTree").CheckedNodes.Select(n => (string)n.Tag).ToList();
				calendars = TestEnv.Find<RadTreeView>(form, "rtvApptFoldersTree").CheckedNodes.Select(n => (string)n.Tag).ToList();
				form.Close();
			}, ms => {
				click("frmSettings");
				return true;
			}, ms => mail != null);
			Assert.Equal(new[] { "257" }, mail);
			// The root is checked too when all its folders are.
			Assert.Equal(new[] { "1", "10" }, calendars);
			// Opening the settings leaves both folder caches filled.
			Assert.Contains(ZN.mailboxFolders, f => f.id == "2");
			Assert.Contains(ZN.apptFolders, f => f.id == "10");
		}

		[Fact]
		public void withArgumentsOnlyTheComposeWindowOpensAndClosingItEndsTheProgram() {
			start();
			// With the icon cleared, the final check shows that a start with arguments never
			// creates one.
			ZN.trayIcon = null;
			List<string> shown = new List<string>();
			TestEnv.Ui(() => {
				ZN.mainForm = new frmPopup(new[] { "mailto:carol@partner.test?subject=Hi" });
				ZN.mainForm.Show();
				Application.Run();
			}, form => {
				shown.Add(form.GetType().Name);
				// Closing each window shown is all the callback does, and the run still ends with
				// only the compose window seen.
				form.Close();
			});
			Assert.Equal(new[] { "frmCompose" }, shown);
			Assert.Null(ZN.trayIcon);
		}

		[Fact]
		public void newMailIsWhatIsDatedAfterLastReadNewestFirst() {
			List<ZMessage> unread = new[] { 5L, 10L, 20L, 15L }.Select(d => new ZMessage { id = "m" + d, date = d }).ToList();
			// With lastRead 10, only dates strictly after 10 count, so 20 and 15 are kept, newest
			// first. With lastRead 20 nothing is later.
			Assert.Equal(new[] { "m20", "m15" }, frmPopup.newMessages(unread, 10).Select(m => m.id));
			Assert.Empty(frmPopup.newMessages(unread, 20));
		}

		[Fact]
		public void theChosenFoldersAreTheSavedOnesElseTheDefault() {
			string file = Path.Combine(Path.GetTempPath(), "z-notifier-folders");
			using (Stream stream = File.Open(file, FileMode.Create)) {
				new BinaryFormatter().Serialize(stream, "2;5;");
			}
			// The saved string is split on semicolons and the trailing empty piece is dropped.
			// Once the file is deleted, the given fallback id comes back alone.
			Assert.Equal(new[] { "2", "5" }, frmPopup.loadFolderIds(file, "2"));
			File.Delete(file);
			Assert.Equal(new[] { "10" }, frmPopup.loadFolderIds(file, "10"));
		}

		[Fact]
		public void anAlarmIsDueOnceItsTimeHasComeAndOnlyOnce() {
			HashSet<string> alarmed = new HashSet<string>();
			// An alarm time of 0 is not due even though it lies before now. 2000 is still ahead of
			// now at 1000.
			Assert.False(frmPopup.alarmDue(new Appointment { id = "1", alarmTime = 0 }, 1000, alarmed));
			Assert.False(frmPopup.alarmDue(new Appointment { id = "1", alarmTime = 2000 }, 1000, alarmed));
			Assert.True(frmPopup.alarmDue(new Appointment { id = "1", alarmTime = 1000 }, 1000, alarmed));
			// The key is the id and the alarm time joined by a bar. Once 1|1000 is recorded that
			// alarm stays quiet, but an alarm moved to 4000 makes a new key and is due again.
			alarmed.Add("1|1000");
			Assert.False(frmPopup.alarmDue(new Appointment { id = "1", alarmTime = 1000 }, 5000, alarmed));
			Assert.True(frmPopup.alarmDue(new Appointment { id = "1", alarmTime = 4000 }, 5000, alarmed));
		}
	}
}

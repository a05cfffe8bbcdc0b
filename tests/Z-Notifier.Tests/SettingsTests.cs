/*
 * Opens the settings window on one tab at a time and drives its controls. The window's private
 * save steps are then invoked by reflection and must return true. Afterward reload rebuilds the
 * config and folder lists from the registry and the serialized folder files, as a restart would,
 * and a second opening shows what was kept. session resets the config, optionally writes the
 * folders file, signs in and fills the folder caches before the first reload. Message boxes are
 * answered through their accept button, and the texts they showed are what open returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Xunit;
using Z_Notifier.Classes;

namespace Z_Notifier.Tests {
	/// <summary>
	/// Settings with a session: each tab's save step behind the (refused) licence check, a reload
	/// through the registry and folder files; the tree rules.
	/// </summary>
	public class SettingsTests {
		private const BindingFlags Inner = BindingFlags.NonPublic | BindingFlags.Instance;
		private const string Mail = "rtvFoldersTree", Calendars = "rtvApptFoldersTree", Templates = "rtvTemplateFolder";

		/// <summary>A session and the notifier's caches.</summary>
		private static void session(Action<Config> set = null, string folders = null) {
			// The username and password are set before anything else, so the later sign-in and
			// Config reads see a session.
			TestEnv.Reset(c => { c.username = "user@example.test"; c.password = "secret"; set?.Invoke(c); });
			if (folders != null) using (Stream s = File.Create(path("folders"))) new BinaryFormatter().Serialize(s, folders);
			ZN.zimbra = TestEnv.SignIn();
			// The caches hold the mail and calendar folder lists, fetched by view type.
			ZN.mailboxFolders = ZN.zimbra.getFolder("", "message");
			ZN.apptFolders = ZN.zimbra.getFolder("", "appointment");
			reload();
		}

		/// <summary>What a restart reads back, as frmPopup reads it.</summary>
		private static void reload() {
			ZN.config = new Config(false);
			// A missing file falls back to 2 for mail and 10 for calendars. A file holding an
			// empty string gives an empty list instead.
			ZN.folderIds = saved("folders", "2");
			ZN.apptFoldersIds = saved("apptFolders", "10");
		}

		private static List<string> saved(string name, string fallback) {
			// RemoveEmptyEntries drops the piece after the trailing semicolon, so 2;257; gives two
			// ids.
			return (File.Exists(path(name)) ? read(name) : fallback).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
		}

		private static string path(string name) { return Path.Combine(TestEnv.AppFolder, name); }
		private static string read(string name) { using (Stream s = File.OpenRead(path(name))) return (string)new BinaryFormatter().Deserialize(s); }

		/// <summary>Runs the window on a tab (file dialogs: Open); returns the message texts.</summary>
		private static List<string> open(string tab, Action<FrmSettings> drive, DialogResult reply = DialogResult.OK) {
			return TestEnv.Ui(() => Application.Run(new FrmSettings()), form => {
				// Any other form is a message box or file dialog, and is answered by clicking its
				// accept button. reply is handed to TestEnv.Ui, and tests pass Yes or No where the
				// window asks a question.
				if (!(form is FrmSettings settings)) { ((Button)form.AcceptButton).PerformClick(); return; }
				var tabs = c<TabControl>(form, "tabControl1");
				tabs.SelectedTab = tabs.TabPages[tab];
				drive(settings);
				form.Close();
			}, reply);
		}

		private static T c<T>(Form form, string name) where T : Control { return TestEnv.Find<T>(form, name); }
		private static CheckBox box(Form form, string name) { return c<CheckBox>(form, name); }
		private static string text(string key) { return ZN.getString(key); }

		/// <summary>
		/// The save steps are private methods returning bool. step calls one by name, and save also
		/// requires it to succeed.
		/// </summary>
		private static bool step(FrmSettings form, string name) { return (bool)typeof(FrmSettings).GetMethod(name, Inner).Invoke(form, null); }
		private static void save(FrmSettings form, string name) { Assert.True(step(form, name), name); }

		/// <summary>Raises a user event (OnClick...).</summary>
		private static void user(Control control, string on, EventArgs e = null) {
			// OnLinkClicked takes LinkLabelLinkClickedEventArgs, so one is built for it. The
			// method is looked up by the argument's exact type to pick that overload.
			e = e ?? (on == "OnLinkClicked" ? new LinkLabelLinkClickedEventArgs(null) : EventArgs.Empty);
			control.GetType().GetMethod(on, Inner, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
		}

		private static void pick(FrmSettings form, string dialog, string file) {
			// Swapping the window's file-dialog field for one already holding a file name supplies
			// the file the handler will use.
			typeof(FrmSettings).GetField(dialog, Inner).SetValue(form, new OpenFileDialog { FileName = file });
		}

		/// <summary>
		/// Nodes come out in pre-order: the root first, then each child's subtree in turn.
		/// </summary>
		private static IEnumerable<RadTreeNode> all(RadTreeNode root) { return new[] { root }.Concat(root.Nodes.SelectMany(all)); }
		private static RadTreeView tree(Form form, string name) { return c<RadTreeView>(form, name); }
		private static RadTreeNode node(Form form, string name, string id) { return all(tree(form, name).Nodes[0]).First(n => (string)n.Tag == id); }
		private static string ids(Form form, string name) { return string.Join(";", tree(form, name).CheckedNodes.Select(n => n.Tag)); }
		/// <summary>
		/// The pixel at 8,8 of the node's image gives the folder's colour as an HTML string.
		/// </summary>
		private static string colour(Form form, string name, string id) { return ColorTranslator.ToHtml(((Bitmap)node(form, name, id).Image).GetPixel(8, 8)); }

		/// <summary>Clicks the node's check box in the view.</summary>
		private static void tick(RadTreeNode n, bool on) {
			((TreeNode)typeof(RadTreeNode).GetProperty("View", Inner).GetValue(n)).Checked = on;
		}

		private static string image(string name, int w, int h) {
			// An empty bitmap of the given size is saved as PNG. Only its size matters to the logo
			// checks, and the browser test uses it as any existing file.
			using (Bitmap b = new Bitmap(w, h)) b.Save(path(name + ".png"));
			return path(name + ".png");
		}

		[Fact]
		public void accountTabLoadsTheProxyLanguagesLicenceAdvancedPanelAndRevokes() {
			session(c => { c.proxyHost = "proxy.test:3128"; c.trustedToken = "token"; c.deviceId = "device"; });
			// Ten days left on a paid licence shows the expiry date in red. The later trial case
			// shows it in dark goldenrod.
			ZN.licenseDaysLeft = 10;
			ZN.licenseTrial = false;
			var texts = open("tpgAccount", f => {
				Assert.Equal("proxy.test:3128", c<TextBox>(f, "txtProxy").Text);
				Assert.Equal("user@example.test", c<TextBox>(f, "txtUsername").Text);
				var licence = c<Label>(f, "lblLicense");
				Assert.Equal(text("expires") + " " + DateTime.Today.AddDays(10).ToShortDateString(), licence.Text);
				Assert.Equal(Color.Red, licence.ForeColor);
				var language = c<RadDropDownButton>(f, "rddbLanguage");
				Assert.Equal(Constants.languages.Values, language.Items.Select(i => i.Text));
				language.Items.First(i => i.Text == "English").PerformClick();
				Assert.Equal("en-US", TestEnv.Field<string>(f, "selectedLanguage"));
				LinkLabel toggle = c<LinkLabel>(f, "llblToggleAdvancedSettings"), revoke = c<LinkLabel>(f, "llblRevoke");
				// The revoke link only becomes visible once the advanced panel is toggled open,
				// and revoking hides it again.
				user(toggle, "OnLinkClicked");
				Assert.True(revoke.Visible);
				user(revoke, "OnLinkClicked");
				Assert.False(revoke.Visible);
			}, DialogResult.Yes);
			// The Yes reply answers the revoke question, a confirmation follows, and afterward the
			// saved token and device id are both empty.
			Assert.Equal(new[] { text("revoke_device"), text("revoke_ok") }, texts);
			reload();
			Assert.Equal("", ZN.config.trustedToken + ZN.config.deviceId);
			ZN.licenseTrial = true;
			open("tpgAccount", f => Assert.Equal(Color.DarkGoldenrod, c<Label>(f, "lblLicense").ForeColor));
		}

		[Fact]
		public void thePasswordIsSavedEncryptedAndAnEarlierBase64OneStillRead() {
			TestEnv.Reset(c => c.password = "secret");
			const string key = @"HKEY_CURRENT_USER\SOFTWARE\Lornenia\Z-Notifier";
			// The stored value is not plain Base64 of the password, yet Config reads it back. A
			// value written as plain Base64 is also read.
			Assert.NotEqual(Base64Utils.Base64Encode("secret"), Microsoft.Win32.Registry.GetValue(key, "password", null));
			Assert.Equal("secret", new Config(false).password);
			Microsoft.Win32.Registry.SetValue(key, "password", Base64Utils.Base64Encode("older"));
			Assert.Equal("older", new Config(false).password);
		}

		[Fact]
		public void checkTabSavesTheIntervalsAndTheFoldersAndResetsLastRead() {
			// lastRead starts at 12345 so the reset to 0 on saving the folders can be seen.
			session(c => c.lastRead = 12345, "2;257;");
			open("tpgCheck", f => {
				Assert.Equal("2;257", ids(f, Mail));
				Assert.Equal("#77CCA4", colour(f, Mail, "257"));
				Assert.Equal("#FF9900", colour(f, Mail, "258"));
				c<NumericUpDown>(f, "nupInterval").Value = 120;
				box(f, "cbxAutoClose").Checked = false;
				c<NumericUpDown>(f, "nupAutoCloseDelay").Value = 20;
				tick(node(f, Mail, "258"), true);
				save(f, "saveNotificationFolders");
			});
			// The new id is appended and every id ends in a semicolon.
			Assert.Equal("2;257;258;", read("folders"));
			reload();
			Assert.Equal(0, ZN.config.lastRead);
			open("tpgCheck", f => {
				// The three values are joined into one string so a single assertion compares them.
				Assert.Equal("120 False 20", c<NumericUpDown>(f, "nupInterval").Value + " " + box(f, "cbxAutoClose").Checked + " " + c<NumericUpDown>(f, "nupAutoCloseDelay").Value);
				Assert.Equal("2;257;258", ids(f, Mail));
			});
		}

		[Fact]
		public void foldersCascadeToSubfoldersOnlyWhileTheBoxIsTicked() {
			session(null, "2;257;");
			open("tpgCheck", f => {
				RadTreeNode inbox = node(f, Mail, "2"), work = node(f, Mail, "257");
				// While cbxSelectSubfolders is ticked, unchecking or checking a folder does the
				// same to its subfolder. Once it is cleared, the subfolder keeps its state.
				tick(inbox, false);
				Assert.False(work.Checked);
				tick(inbox, true);
				Assert.True(work.Checked);
				box(f, "cbxSelectSubfolders").Checked = false;
				tick(inbox, false);
				Assert.True(work.Checked);
			});
		}

		[Fact]
		public void appointmentsTabSavesTheCalendarsAndTheSwitch() {
			session(c => c.enableAppointments = true);
			open("tpgAppointments", f => {
				Assert.Equal("1;10", ids(f, Calendars));
				Assert.Equal("#69A2EF", colour(f, Calendars, "10"));
				// Unchecking the root also unchecks calendar 10, so the saved list ends up empty.
				tick(tree(f, Calendars).Nodes[0], false);
				box(f, "cbxAppointments").Checked = false;
				Assert.False(tree(f, Calendars).Enabled);
				save(f, "saveAppointmentFolders");
			});
			// An empty string is saved rather than no file, so reload does not fall back to 10.
			Assert.Equal("", read("apptFolders"));
			reload();
			Assert.False(ZN.config.enableAppointments);
			open("tpgAppointments", f => Assert.Equal("", ids(f, Calendars)));
		}

		[Fact]
		public void undoSendSecondsFollowTheBoxAndAreSaved() {
			session();
			open("tpgUndoSend", f => {
				var seconds = c<NumericUpDown>(f, "nupUndoSend");
				// The seconds box is enabled only while cbxUndoSend is ticked.
				Assert.False(seconds.Enabled);
				box(f, "cbxUndoSend").Checked = true;
				Assert.True(seconds.Enabled);
				seconds.Value = 25;
				save(f, "saveUndosend");
			});
			reload();
			open("tpgUndoSend", f => Assert.Equal("True 25", box(f, "cbxUndoSend").Checked + " " + c<NumericUpDown>(f, "nupUndoSend").Value));
		}

		[Fact]
		public void templateTabKeepsOneFolderAndNeedsOneWhenEnabled() {
			session();
			var texts = open("tpgTemplate", f => {
				Assert.False(tree(f, Templates).Enabled);
				box(f, "cbxTemplate").Checked = true;
				Assert.True(tree(f, Templates).Enabled);
				// With the tree enabled but no folder chosen, saving fails and shows the
				// noFolderTemplate message.
				Assert.False(step(f, "saveTemplateFolder"));
				tick(node(f, Templates, "2"), true);
				tick(node(f, Templates, "258"), true);
				// Checking 258 after 2 leaves only 258 checked, because the tree keeps a single
				// folder.
				Assert.Equal("258", ids(f, Templates));
				// The template cache is cleared so the assertion after the window closes shows
				// that saving reloads the templates.
				ZN.templates = null;
				save(f, "saveTemplateFolder");
			});
			Assert.Equal(new[] { text("noFolderTemplate") }, texts);
			Assert.Contains(ZN.templates, m => m.subject == "Hello ${name}");
			reload();
			open("tpgTemplate", f => {
				Assert.True(box(f, "cbxTemplate").Checked);
				Assert.Equal("258", ids(f, Templates));
			});
		}

		[Fact]
		public void findingATemplateFolderMovesToTheNextMatchOnReturn() {
			session(c => c.enableTemplate = true);
			open("tpgTemplate", f => {
				var find = c<RadTextBox>(f, "txtFindFolders");
				var enter = new KeyEventArgs(Keys.Return);
				// The matches are every node below the root whose text contains s in any case, in
				// tree order. Typing S selects the first of them.
				var matches = all(tree(f, Templates).Nodes[0]).Skip(1).Where(n => n.Text.ToLower().Contains("s")).ToList();
				find.Text = "S";
				// The matches are walked and then the first two again, so each Return must move
				// the selection on and wrap after the extra Return at the end.
				foreach (RadTreeNode match in matches.Concat(matches.Take(2))) {
					Assert.True(match.Selected, match.Text);
					user(find, "OnKeyDown", enter);
					// After the last match nothing moves; the next Return starts again.
					if (match == matches.Last()) {
						Assert.True(match.Selected);
						user(find, "OnKeyDown", enter);
					}
				}
			});
		}

		[Fact]
		public void customizeTabSavesTheSoundsAndOnlyAChosenLogo() {
			session();
			// The test host's Application.StartupPath (in the SDK) has no sounds\: the lists get
			// the files beside the program.
			string[] sounds = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sounds"), "*.wav").Select(Path.GetFileName).ToArray();
			var texts = open("tpgCustomize", f => {
				var message = c<RadDropDownList>(f, "rddlMessageSound");
				var appointment = c<RadDropDownList>(f, "rddlAppointmentSound");
				// As the load fills them: two silent changes; later ones play.
				message.DataSource = sounds;
				message.Text = ZN.config.messageSound;
				appointment.DataSource = sounds;
				appointment.Text = ZN.config.appointmentSound;
				// The two fills count as two silent changes before any sound plays.
				Assert.Equal(2, TestEnv.Field<int>(f, "playSound"));
				message.Text = "impressed.wav";
				appointment.Text = "appointment.wav";
				box(f, "cbxEnableSounds").Checked = false;
				Assert.False(message.Enabled || appointment.Enabled);
				var logo = c<PictureBox>(f, "picMessageLogo");
				var remove = c<LinkLabel>(f, "llblRemoveMessageLogo");
				// The tall image brings the imageWrongFormat message. The wide one is shown at 100
				// by 50, keeping its 2:1 shape.
				pick(f, "ofdSelector", image("tall", 100, 200));
				user(logo, "OnDoubleClick");
				pick(f, "ofdSelector", image("wide", 200, 100));
				user(logo, "OnDoubleClick");
				Assert.Equal(new Size(100, 50), logo.Image.Size);
				Assert.True(remove.Visible);
				save(f, "saveCustomizations");
			});
			Assert.Equal(new[] { text("imageWrongFormat") }, texts);
			reload();
			// alertLogo is saved empty, so the joined string ends in a space.
			Assert.Equal("False impressed.wav appointment.wav ", ZN.config.enableSounds + " " + ZN.config.messageSound + " " + ZN.config.appointmentSound + " " + ZN.config.alertLogo);
			// A 200 by 40 server logo is set so that removing the custom logo can fall back to it,
			// scaled to 100 by 20.
			ZN.serverMessageLogo = ZN.imageToBase64(new Bitmap(200, 40));
			try {
				texts = open("tpgCustomize", f => {
					var logo = c<PictureBox>(f, "picMessageLogo");
					var remove = c<LinkLabel>(f, "llblRemoveMessageLogo");
					Assert.Equal(new Size(100, 50), logo.Image.Size);
					user(remove, "OnLinkClicked");
					// Back to the server's logo, not saved.
					Assert.Equal(new Size(100, 20), logo.Image.Size);
					Assert.False(remove.Visible);
					// The Yes reply accepts the removeLogo question, and the saved messageLogo
					// becomes empty.
					save(f, "saveCustomizations");
				}, DialogResult.Yes);
			} finally {
				ZN.serverMessageLogo = null;
			}
			Assert.Equal(new[] { text("removeLogo") }, texts);
			Assert.Equal("", new Config(false).messageLogo);
		}

		[Fact]
		public void moreTabSavesTheBrowserTheDraftsAndTheTempFiles() {
			session();
			// Any existing file serves as the browser path.
			string browser = image("browser", 1, 1);
			open("tpgMore", f => {
				pick(f, "openFileDialog", browser);
				c<RadButton>(f, "btnSelectBrowser").PerformClick();
				box(f, "cbxOpenDraft").Checked = true;
				box(f, "cbxDeleteTmpFiles").Checked = true;
				save(f, "saveMore");
			});
			reload();
			open("tpgMore", f => {
				Assert.True(box(f, "cbxOpenDraft").Checked && box(f, "cbxDeleteTmpFiles").Checked);
				Assert.Equal(browser, c<RadTextBox>(f, "txtBrowserPath").Text);
				// Resetting the browser clears the path, which is saved as an empty string.
				c<RadButton>(f, "btnResetBrowser").PerformClick();
				save(f, "saveMore");
			});
			Assert.Equal("", new Config(false).selectedBrowser);
		}

		[Fact]
		public void pictureClicksCountToDeveloperModeWhoseTabAsksBeforeResetOrDisable() {
			session();
			// An eleventh click would restart.
			var texts = open("tpgUndoSend", f => {
				// Ten clicks are counted with no message and without turning developer mode on in
				// the saved config.
				for (int i = 0; i < 10; i++) user(c<PictureBox>(f, "pictureBox1"), "OnClick");
				Assert.Equal(10, TestEnv.Field<int>(f, "developerClick"));
			});
			Assert.Empty(texts);
			Assert.False(new Config(false).developer);
			session(c => c.developer = true, "2;");
			texts = open("tpgUndoSend", f => {
				Assert.False(c<PictureBox>(f, "pictureBox1").Enabled);
				var tabs = c<TabControl>(f, "tabControl1");
				// With developer mode on, the tab at index 7 is the developer options tab.
				tabs.SelectedIndex = 7;
				Assert.Equal(text("tpgDeveloperOptions"), tabs.SelectedTab.Text);
				// Both buttons ask first. Answering No keeps the developer flag and the folders
				// file.
				foreach (string key in new[] { "resetRegistry", "enableDeveloperOptions" }) tabs.SelectedTab.Controls.OfType<RadButton>().First(b => b.Text == text(key)).PerformClick();
			}, DialogResult.No);
			Assert.Equal(new[] { text("resetRegistryAlert"), text("disableDeveloperOptions") }, texts);
			reload();
			Assert.True(ZN.config.developer && File.Exists(path("folders")));
		}
	}
}

/*
 * Drives the program's start through TestEnv.RunMain, or the settings form directly, on the shared
 * UI thread. Each test checks which tabs and buttons show, what the message boxes say and what
 * ends up in the registry and app folder. Every test begins with TestEnv.Reset. A test that then
 * deletes the registry key again must rebuild ZN.config before running Main. The licence setting
 * points at TestEnv's server, which refuses every check, so the tests expect each start to stop at
 * the refusal.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Telerik.WinControls.UI;
using Xunit;

namespace Z_Notifier.Tests {
	/// <summary>
	/// The start up to the licence check, the account tab's save, and start-up failures.
	/// </summary>
	public class StartTests {
		/// <summary>
		/// Reads the stored username straight from the registry. The call gives null when the key
		/// is absent.
		/// </summary>
		private static string savedUsername() {
			return (string)Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Lornenia\Z-Notifier", "username", null);
		}

		[Fact]
		public void firstStartShowsOnlyTheAccountTabInTheConfiguredLanguage() {
			// Runs twice. An empty culture leaves currentCulture unset so the default language
			// applies, while "de-DE" is written before Config is built.
			foreach (string culture in new[] { "", "de-DE" }) {
				TestEnv.Reset();
				// Reset saved a config, so the key is deleted again to make a true first start.
				// The false argument keeps the call from throwing when the key is already gone.
				Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Lornenia", false);
				if (culture != "") Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Lornenia\Z-Notifier", "currentCulture", culture);
				// Rebuilt after the registry write, so ZN.config holds the culture (or its
				// absence) rather than the values Reset saved.
				ZN.config = new Classes.Config(false);
				string[] tabs = null;
				string language = null;
				// Closing the form ends Main's message loop, so Ui returns. A failing assert
				// inside the callback is rethrown by Ui as the run's error.
				TestEnv.Ui(() => TestEnv.RunMain(), form => {
					tabs = TestEnv.Find<TabControl>(form, "tabControl1").TabPages.Cast<TabPage>().Select(p => p.Name).ToArray();
					language = TestEnv.Find<Label>(form, "lblSelectLanguage").Text;
					Assert.False(TestEnv.Find<RadButton>(form, "btnSave").Visible);
					Assert.True(TestEnv.Find<RadButton>(form, "btnSaveAccount").Visible);
					form.Close();
				});
				Assert.Equal(new[] { "tpgAccount" }, tabs);
				Assert.Equal(culture == "" ? "Lingua" : "Sprache", language);
			}
		}

		[Fact]
		public void savingTheAccountNeedsAUserNameAndThenTheLicence() {
			TestEnv.Reset();
			string user = "";
			var texts = TestEnv.Ui(() => Application.Run(new FrmSettings()), settings => {
				TestEnv.Find<RadButton>(settings, "btnSaveAccount").PerformClick();
				TestEnv.Find<TextBox>(settings, "txtUsername").Text = "user@example.test";
				TestEnv.Find<TextBox>(settings, "txtPassword").Text = "secret";
				TestEnv.Find<RadButton>(settings, "btnSaveAccount").PerformClick();
				// Read while the form is still open. Reset's Save wrote an empty username, and the
				// refused licence leaves it that way.
				user = savedUsername();
				settings.Close();
			});
			Assert.Equal(new[] { ZN.getString("invalid_params"), ZN.getString("licenseRefused") }, texts);
			Assert.Equal("", user);
		}

		[Fact]
		public void aStartWithAnAccountShowsTheRefusalThenTheSettings() {
			// Stored credentials and a finished upgrade send Main straight to the licence check.
			TestEnv.Reset(c => { c.username = "user@example.test"; c.password = "secret"; c.upgradeRequired = false; });
			bool settingsShown = false;
			var texts = TestEnv.Ui(() => TestEnv.RunMain(), form => {
				settingsShown = form is FrmSettings;
				form.Close();
			});
			Assert.Equal(new[] { ZN.getString("licenseRefused") }, texts);
			Assert.True(settingsShown);
		}

		[Fact]
		public void theFirstStartUpgradesTheSettingsAndWritesTheDefaultSounds() {
			TestEnv.Reset();
			Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Lornenia", false);
			ZN.config = new Classes.Config(false);
			Assert.True(ZN.config.upgradeRequired);
			TestEnv.Ui(() => TestEnv.RunMain(), form => form.Close());
			Assert.Equal(0, Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Lornenia\Z-Notifier", "upgradeRequired", null));
			Assert.Equal("impressed.wav", new Classes.Config(false).appointmentSound);
		}

		[Fact]
		public void aStartUpFailureIsShownAndAppendedToTheLog() {
			TestEnv.Reset();
			// The app folder is removed so the assert on error.log shows the popup writes its log
			// even when the folder is missing.
			Directory.Delete(TestEnv.AppFolder, true);
			Form main = new Form();
			main.Shown += (s, e) => Lib.ErrorNotificationPopup.Show(new InvalidOperationException("broken start"));
			var texts = TestEnv.Ui(() => Application.Run(main));
			Assert.Contains("broken start", texts.Single());
			Assert.Contains("[ERROR] broken start", File.ReadAllText(Path.Combine(TestEnv.AppFolder, "error.log")));
		}
	}
}

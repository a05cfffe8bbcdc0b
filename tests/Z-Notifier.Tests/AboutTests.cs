using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Xunit;

namespace Z_Notifier.Tests {
	/// <summary>
	/// The about window's update check against the stand-in feed, and the easter egg.
	/// </summary>
	public class AboutTests {
		private static frmAbout aboutWithFeedAt(string server) {
			TestEnv.Server.ToString();
			Properties.Settings.Default["licenseServer"] = server;
			return new frmAbout();
		}

		[Fact]
		public void theUpdateCheckWantsOnlyANewerVersionItCanRead() {
			try {
				Assert.True(aboutWithFeedAt(TestEnv.Server.BaseUrl).updater.CheckUpdate());
				Assert.False(aboutWithFeedAt(TestEnv.Server.BaseUrl + "current/").updater.CheckUpdate());
				// An address where nothing answers must give false rather than throw, and finally
				// puts the setting back for later tests.
				Assert.False(aboutWithFeedAt("http://127.0.0.1:1/").updater.CheckUpdate());
			} finally {
				Properties.Settings.Default["licenseServer"] = TestEnv.Server.BaseUrl;
			}
		}

		[Fact]
		public void theUpdatePutsTheServedFileInPlaceOfTheProgram() {
			string program = Path.Combine(Path.GetTempPath(), "Z-Notifier-copy.exe");
			File.Copy(typeof(ZN).Assembly.Location, program, true);
			frmAbout about = aboutWithFeedAt(TestEnv.Server.BaseUrl);
			// Install fails until a check has found an update; it then replaces the file and keeps
			// the old one beside it as .old.
			Assert.False(about.updater.Install(program));
			Assert.True(about.updater.CheckUpdate());
			Assert.True(about.updater.Install(program));
			Assert.StartsWith("Stand-in update payload", File.ReadAllText(program));
			Assert.Equal(new FileInfo(typeof(ZN).Assembly.Location).Length, new FileInfo(program + ".old").Length);
		}

		[Fact]
		public void theAboutWindowShowsTheVersionAndLicenceDays() {
			TestEnv.Reset();
			ZN.licenseDaysLeft = 42;
			string text = null;
			TestEnv.Ui(() => Application.Run(new frmAbout()), form => {
				text = string.Join("\n", form.Controls.Cast<Control>().Select(c => c.Text));
				form.Close();
			});
			Assert.Contains(Application.ProductVersion, text);
			Assert.Contains("42", text);
		}

		[Fact]
		public void twentyOneClicksOnTheDeveloperButtonOpenTheEasterEgg() {
			TestEnv.Reset(c => c.developer = true);
			ZN.zimbra = TestEnv.SignIn();
			int clicks = 0;
			bool opened = false;
			TestEnv.Ui(() => Application.Run(new FrmSettings()), form => {
				if (form is frmEaster) {
					opened = clicks == 21;
					form.Close();
					return;
				}
				TabControl tabs = TestEnv.Find<TabControl>(form, "tabControl1");
				TabPage developer = tabs.TabPages.Cast<TabPage>().Last();
				tabs.SelectedTab = developer;
				RadButton game = developer.Controls.OfType<RadButton>().First(b => b.Text == "????");
				// The loop leaves clicks at 22, so opened is true only if the easter form appears
				// during the 21st click itself.
				for (clicks = 1; clicks <= 21; clicks++) game.PerformClick();
				form.Close();
			});
			Assert.True(opened);
		}
	}
}

/*
 * Builds a fixed-size About dialog that shows the program name, the product version and the
 * licence state. The form also implements ISharpUpdatable and passes itself to the SharpUpdater it
 * creates, so the updater reads this program's ID, assembly and update-feed address from the three
 * properties below.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using SharpUpdate;

namespace Z_Notifier {
	/// <summary>
	/// The program's name, version and licence state; updater checks the vendor's update feed
	/// for this program.
	/// </summary>
	public class frmAbout : Form, ISharpUpdatable {
		public SharpUpdater updater;

		public string ApplicationID { get { return "Z-Notifier"; } }
		public Assembly ApplicationAssembly { get { return Assembly.GetExecutingAssembly(); } }
		/// <summary>
		/// The feed address is the licenseServer setting with "znotifier/update.xml" appended
		/// directly, so that setting has to end with a slash for the path to come out right.
		/// </summary>
		public Uri UpdateXmlLocation { get { return new Uri(Properties.Settings.Default.licenseServer + "znotifier/update.xml"); } }

		public frmAbout() {
			updater = new SharpUpdater(this);
			Text = ZN.getString("frmAbout");
			Icon = Properties.Resources.trayIcon;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = MinimizeBox = false;
			ClientSize = new Size(320, 150);

			Label lblName = new Label { Text = ZN.getString("appName"), Font = new Font(Font.FontFamily, 14, FontStyle.Bold), Location = new Point(12, 12), Size = new Size(296, 28) };
			Label lblVersion = new Label { Name = "lblVersion", Text = ZN.getString("version") + " " + Application.ProductVersion, Location = new Point(12, 46), Size = new Size(296, 20) };
			// The "Trial - " prefix appears only when licenseTrial is set; the days-left count is
			// shown for trial and full licences alike.
			Label lblLicense = new Label { Name = "lblLicense", Text = (ZN.licenseTrial ? ZN.getString("trial") + " - " : "") + ZN.getString("licenseDaysLeft") + " " + ZN.licenseDaysLeft, Location = new Point(12, 70), Size = new Size(296, 20) };
			Button btnClose = new Button { Text = ZN.getString("btnOk"), Location = new Point(122, 110), Size = new Size(75, 26), DialogResult = DialogResult.OK };
			Controls.AddRange(new Control[] { lblName, lblVersion, lblLicense, btnClose });
			// Enter and Esc both press the single OK button.
			AcceptButton = CancelButton = btnClose;
		}
	}
}

/*
 * Shows a fixed-size prompt that names the configured user above a masked text box. When the form
 * closes, the typed text is copied into the public password field, so callers read that field
 * after the dialog returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Z_Notifier {
	/// <summary>
	/// Asks for the account password at start; password holds what was typed, or "" when the
	/// dialog is cancelled.
	/// </summary>
	public class frmPassword : Form {
		/// <summary>
		/// Starts as "", so reading it before the form closes also gives "".
		/// </summary>
		public string password = "";
		private TextBox txtPassword = new TextBox();

		public frmPassword() {
			Text = ZN.getString("appName");
			Icon = Properties.Resources.trayIcon;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = MinimizeBox = false;
			ClientSize = new Size(320, 110);

			Label lblPassword = new Label { Text = ZN.getString("lblEnterPassword") + " " + ZN.config.username, Location = new Point(12, 12), Size = new Size(296, 20) };
			txtPassword.Location = new Point(12, 36);
			txtPassword.Size = new Size(296, 20);
			txtPassword.UseSystemPasswordChar = true;
			Button btnOk = new Button { Text = ZN.getString("btnOk"), Location = new Point(152, 72), Size = new Size(75, 26), DialogResult = DialogResult.OK };
			Button btnCancel = new Button { Text = ZN.getString("btnCancel"), Location = new Point(233, 72), Size = new Size(75, 26), DialogResult = DialogResult.Cancel };
			Controls.AddRange(new Control[] { lblPassword, txtPassword, btnOk, btnCancel });
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			// This runs on every close path, so any way out other than OK, including Esc, Cancel
			// or the title-bar close, resets password to "".
			FormClosing += (s, e) => password = DialogResult == DialogResult.OK ? txtPassword.Text : "";
		}
	}
}

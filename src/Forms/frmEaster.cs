/*
 * Shows a fixed-size dialog with one centred, localized line of text and an OK button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Z_Notifier {
	/// <summary>
	/// The hidden dialog opened from the developer tab: one line and a close button.
	/// </summary>
	public class frmEaster : Form {
		public frmEaster() {
			// Unlike the label below, the title is a fixed string and is not looked up through
			// ZN.getString.
			Text = "????";
			Icon = Properties.Resources.trayIcon;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = MinimizeBox = false;
			ClientSize = new Size(300, 100);
			Label lblEaster = new Label { Text = ZN.getString("easterEgg"), Location = new Point(12, 12), Size = new Size(276, 40), TextAlign = ContentAlignment.MiddleCenter };
			Button btnClose = new Button { Text = ZN.getString("btnOk"), Location = new Point(112, 62), Size = new Size(75, 26), DialogResult = DialogResult.OK };
			Controls.AddRange(new Control[] { lblEaster, btnClose });
			// Enter and Esc both press the one button.
			AcceptButton = CancelButton = btnClose;
		}
	}
}

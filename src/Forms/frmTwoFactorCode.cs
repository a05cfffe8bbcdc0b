/*
 * Shows a fixed-size dialog that asks for a two-factor code and whether to trust this device. When
 * the form closes, it copies both answers into public fields, which the caller reads once
 * ShowDialog returns. Any close other than OK leaves the code empty and trustDevice false.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Z_Notifier {
	/// <summary>
	/// Asks for the two-factor code; code is what was typed ("" when cancelled) and trustDevice
	/// whether this device should be trusted from now on.
	/// </summary>
	public class frmTwoFactorCode : Form {
		public string code = "";
		public bool trustDevice = false;
		private TextBox txtCode = new TextBox();
		private CheckBox cbxTrustDevice = new CheckBox();

		public frmTwoFactorCode() {
			Text = ZN.getString("appName");
			Icon = Properties.Resources.trayIcon;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = MinimizeBox = false;
			ClientSize = new Size(320, 135);

			Label lblCode = new Label { Text = ZN.getString("lblTwoFactorCode"), Location = new Point(12, 12), Size = new Size(296, 20) };
			txtCode.Location = new Point(12, 36);
			txtCode.Size = new Size(296, 20);
			cbxTrustDevice.Text = ZN.getString("cbxTrustDevice");
			cbxTrustDevice.Location = new Point(12, 64);
			cbxTrustDevice.Size = new Size(296, 22);
			Button btnOk = new Button { Text = ZN.getString("btnOk"), Location = new Point(152, 98), Size = new Size(75, 26), DialogResult = DialogResult.OK };
			Button btnCancel = new Button { Text = ZN.getString("btnCancel"), Location = new Point(233, 98), Size = new Size(75, 26), DialogResult = DialogResult.Cancel };
			Controls.AddRange(new Control[] { lblCode, txtCode, cbxTrustDevice, btnOk, btnCancel });
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			FormClosing += (s, e) => {
				// Reading DialogResult here works because the OK and Cancel buttons set it before
				// the form closes. A trimmed entry such as " 123456 " is stored as "123456".
				code = DialogResult == DialogResult.OK ? txtCode.Text.Trim() : "";
				trustDevice = DialogResult == DialogResult.OK && cbxTrustDevice.Checked;
			};
		}
	}
}

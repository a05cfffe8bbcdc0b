using System;
using System.Windows.Forms;

namespace Z_Notifier {
	public class frmPopup : Form {
		public frmPopup(string[] args) {
		}
	}
}

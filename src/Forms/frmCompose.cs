using System;
using System.Windows.Forms;

namespace Z_Notifier.Forms {
	public class frmCompose : Form {
	}
}

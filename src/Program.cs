using System;
using System.Windows.Forms;

namespace Z_Notifier {
	static class Program {
		/// <summary>
		/// Questo è il punto di ingresso principale dell'applicazione.
		/// </summary>
		[STAThread]
		static void Main() {
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// The settings form is the main window; closing it may end the program.
			Application.Run(new FrmSettings());
		}
	}
}

// Stand-in for Telerik WinControls (outside code not served by any registry), built on Windows Forms.
using System.ComponentModel;
using System.Windows.Forms;

namespace Telerik.WinControls.UI {
	/// <summary>A plain Windows Forms button; ThemeName is stored and ignored.</summary>
	public class RadButton : Button, ISupportInitialize {
		public string ThemeName { get; set; } = "";
		public void BeginInit() { }
		public void EndInit() { }
	}

	/// <summary>A plain Windows Forms text box; ThemeName is stored and ignored.</summary>
	public class RadTextBox : TextBox, ISupportInitialize {
		public string ThemeName { get; set; } = "";
		public void BeginInit() { }
		public void EndInit() { }
	}
}

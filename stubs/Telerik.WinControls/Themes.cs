// Stand-in for Telerik WinControls (outside code not served by any registry), built on Windows Forms.
// The theme components only exist so the designer can create them; they change nothing.
using System.ComponentModel;

namespace Telerik.WinControls.Themes {
	public class Windows8Theme : Component { }
	public class Windows7Theme : Component { }
	public class Office2013LightTheme : Component { }
	public class VisualStudio2012LightTheme : Component { }
}

// Stand-in for Telerik WinControls (outside code not served by any registry), built on Windows Forms.
using System;
using System.Drawing;

namespace Telerik.WinControls {
	/// <summary>Base of the non-control items: only carries a Tag.</summary>
	public class RadElement {
		public object Tag { get; set; }
	}

	/// <summary>An item with a text, a size and a Click event (e.g. a menu item).</summary>
	public class RadItem : RadElement {
		public string Text { get; set; } = "";
		public Size Size { get; set; } = new Size(120, 22);
		public event EventHandler Click;

		/// <summary>Raises Click with this item as the sender, as when the user picks it.</summary>
		public void PerformClick() => OnClick(EventArgs.Empty);
		protected virtual void OnClick(EventArgs e) => Click?.Invoke(this, e);
	}
}

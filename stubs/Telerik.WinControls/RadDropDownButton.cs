// Stand-in for Telerik WinControls (outside code not served by any registry), built on Windows Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI {
	/// <summary>A menu entry of a RadDropDownButton; Click is raised with the item as sender.</summary>
	public class RadMenuItem : RadItem {
		public RadMenuItem() { }
		public RadMenuItem(string text) { Text = text; }
		public RadMenuItem(string text, object tag) { Text = text; Tag = tag; }
	}

	/// <summary>
	/// A button that opens a menu of its Items below itself when clicked. The menu is built
	/// afresh from Items each time it opens.
	/// </summary>
	public class RadDropDownButton : Button, ISupportInitialize {
		public string ThemeName { get; set; } = "";
		public List<RadMenuItem> Items { get; } = new List<RadMenuItem>();
		/// <summary>The menu shown by the last ShowDropDown (null before).</summary>
		public ContextMenuStrip DropDownMenu { get; private set; }

		protected override void OnClick(EventArgs e) {
			base.OnClick(e);
			ShowDropDown();
		}

		public void ShowDropDown() {
			DropDownMenu?.Dispose();
			DropDownMenu = new ContextMenuStrip();
			foreach (RadMenuItem item in Items) {
				RadMenuItem picked = item;
				var entry = new ToolStripMenuItem(item.Text) { AutoSize = false, Size = item.Size };
				entry.Click += (s, e) => picked.PerformClick();
				DropDownMenu.Items.Add(entry);
			}
			if (Items.Count > 0) DropDownMenu.Show(this, new Point(0, Height));
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			// A small arrow on the right marks the drop-down.
			int x = Width - 14, y = Height / 2 - 2;
			using (var brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
				e.Graphics.FillPolygon(brush, new[] { new Point(x, y), new Point(x + 8, y), new Point(x + 4, y + 4) });
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}

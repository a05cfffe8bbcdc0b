// Stand-in for Telerik WinControls (outside code not served by any registry), built on Windows Forms.
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI {
	/// <summary>
	/// A bar painting two values in 0..100: Value2 as a light secondary bar behind Value1, with
	/// Text centred on top.
	/// </summary>
	public class RadProgressBar : Control {
		private int value1, value2;

		public RadProgressBar() {
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			Size = new Size(200, 24);
			BackColor = Color.White;
		}

		public string ThemeName { get; set; } = "";
		public int Value1 { get => value1; set { value1 = Clamp(value); Invalidate(); } }
		public int Value2 { get => value2; set { value2 = Clamp(value); Invalidate(); } }

		private static int Clamp(int v) => v < 0 ? 0 : v > 100 ? 100 : v;

		protected override void OnTextChanged(System.EventArgs e) {
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e) {
			Graphics g = e.Graphics;
			Rectangle r = ClientRectangle;
			using (var back = new SolidBrush(BackColor)) g.FillRectangle(back, r);
			using (var second = new SolidBrush(Color.FromArgb(170, 210, 240)))
				g.FillRectangle(second, 0, 0, r.Width * value2 / 100, r.Height);
			using (var first = new SolidBrush(Color.FromArgb(0, 135, 195)))
				g.FillRectangle(first, 0, 0, r.Width * value1 / 100, r.Height);
			g.DrawRectangle(SystemPens.ControlDark, 0, 0, r.Width - 1, r.Height - 1);
			TextRenderer.DrawText(g, Text, Font, r, ForeColor,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
		}
	}
}

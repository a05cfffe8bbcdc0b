// Stand-in for Telerik WinControls (outside code not served by any registry), built on Windows Forms.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Telerik.WinControls.UI.Data;

namespace Telerik.WinControls.UI.Data {
	public class PositionChangedEventArgs : EventArgs {
		public PositionChangedEventArgs(int position) { Position = position; }
		/// <summary>The new selected index (-1 for none).</summary>
		public int Position { get; }
	}

	public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);
}

namespace Telerik.WinControls.UI {
	/// <summary>
	/// A ComboBox in DropDownList style. DataSource copies the items of any list and selects none;
	/// setting Text selects the item with that exact text (no match: selection unchanged).
	/// SelectedIndexChanged fires on every selection change, from code or from the user.
	/// </summary>
	public class RadDropDownList : ComboBox, ISupportInitialize {
		private object dataSource;

		public RadDropDownList() { DropDownStyle = ComboBoxStyle.DropDownList; }

		public string ThemeName { get; set; } = "";
		public bool DropDownAnimationEnabled { get; set; } = true;

		public new object DataSource {
			get => dataSource;
			set {
				dataSource = value;
				BeginUpdate();
				Items.Clear();
				if (value is IEnumerable list) foreach (object item in list) Items.Add(item);
				EndUpdate();
			}
		}

		public override string Text {
			get => base.Text;
			set {
				int i = FindStringExact(value ?? "");
				if (i >= 0) SelectedIndex = i;
			}
		}

		public new event PositionChangedEventHandler SelectedIndexChanged;

		protected override void OnSelectedIndexChanged(EventArgs e) {
			base.OnSelectedIndexChanged(e);
			SelectedIndexChanged?.Invoke(this, new PositionChangedEventArgs(SelectedIndex));
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}

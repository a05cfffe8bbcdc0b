// Stand-in for Telerik WinControls (outside code not served by any registry), built on Windows Forms.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI {
	public class TreeNodeCheckedEventArgs : EventArgs {
		public TreeNodeCheckedEventArgs(RadTreeNode node) { Node = node; }
		public RadTreeNode Node { get; }
	}

	public delegate void TreeNodeCheckedEventHandler(object sender, TreeNodeCheckedEventArgs e);

	/// <summary>
	/// The child nodes of a RadTreeNode or the roots of a RadTreeView. Adding to a collection
	/// already in a tree shows the node (and its subtree) in the view; removing hides it.
	/// </summary>
	public class RadTreeNodeCollection : Collection<RadTreeNode> {
		private readonly RadTreeView ownerTree;
		private readonly RadTreeNode ownerNode;

		internal RadTreeNodeCollection(RadTreeView tree, RadTreeNode node) { ownerTree = tree; ownerNode = node; }

		private RadTreeView Tree => ownerTree ?? ownerNode.TreeView;

		protected override void InsertItem(int index, RadTreeNode item) {
			if (item == null) throw new ArgumentNullException(nameof(item));
			if (item.Parent != null || item.TreeView != null) throw new InvalidOperationException("The node already belongs to a tree.");
			base.InsertItem(index, item);
			item.Parent = ownerNode;
			RadTreeView tree = Tree;
			if (tree != null) tree.Attach(item, ownerNode?.View?.Nodes ?? tree.InnerTree.Nodes, index);
			if (ownerNode != null && ownerNode.Expanded) ownerNode.View?.Expand();
		}

		protected override void RemoveItem(int index) {
			RadTreeNode item = this[index];
			base.RemoveItem(index);
			item.Parent = null;
			RadTreeView.Detach(item);
		}

		protected override void ClearItems() {
			while (Count > 0) RemoveItem(Count - 1);
		}

		protected override void SetItem(int index, RadTreeNode item) {
			RemoveItem(index);
			InsertItem(index, item);
		}
	}

	/// <summary>
	/// A tree node. Setting Checked to a new value raises NodeCheckedChanged on its tree (if it is
	/// in one), also from inside a handler. Image is shown as a 16x16 icon.
	/// </summary>
	public class RadTreeNode {
		private string text = "";
		private Image image;
		private bool isChecked, expanded;

		public RadTreeNode() { Nodes = new RadTreeNodeCollection(null, this); }
		public RadTreeNode(string text) : this() { this.text = text ?? ""; }

		public RadTreeNodeCollection Nodes { get; }
		public RadTreeNode Parent { get; internal set; }
		public RadTreeView TreeView { get; internal set; }
		public object Tag { get; set; }
		/// <summary>The Windows Forms node showing this one, while it is in a tree.</summary>
		internal TreeNode View { get; set; }

		public string Text {
			get => text;
			set { text = value ?? ""; if (View != null) View.Text = text; }
		}

		public Image Image {
			get => image;
			set { image = value; TreeView?.ShowImage(this); }
		}

		public bool Checked {
			get => isChecked;
			set {
				if (isChecked == value) return;
				isChecked = value;
				if (TreeView != null) {
					TreeView.ShowChecked(this);
					TreeView.RaiseNodeCheckedChanged(this);
				}
			}
		}

		public bool Expanded {
			get => expanded;
			set {
				expanded = value;
				if (View != null) { if (value) View.Expand(); else View.Collapse(); }
			}
		}

		public bool Selected {
			get => View != null && View.TreeView != null && View.TreeView.SelectedNode == View;
			set {
				if (View?.TreeView == null) return;
				if (value) { View.TreeView.SelectedNode = View; View.EnsureVisible(); }
				else if (Selected) View.TreeView.SelectedNode = null;
			}
		}

		public override string ToString() => text;
	}

	/// <summary>
	/// A check-box tree: a Windows Forms TreeView inside a control that also accepts a transparent
	/// BackColor. Only the properties the callers set are kept; MultiSelect, AutoCheckChildNodes,
	/// AllowPlusMinusAnimation and SpacingBetweenNodes are stored and have no effect.
	/// </summary>
	public class RadTreeView : UserControl, ISupportInitialize {
		private ImageList images;
		private readonly Dictionary<Image, int> imageIndex = new Dictionary<Image, int>();
		private bool showing;

		public RadTreeView() {
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			InnerTree = new TreeView { Dock = DockStyle.Fill, HideSelection = false, BackColor = SystemColors.Window };
			InnerTree.AfterCheck += (s, e) => {
				// A click on a check box (code-made changes are shown while `showing` is set).
				if (!showing && e.Node.Tag is RadTreeNode node) node.Checked = e.Node.Checked;
			};
			Controls.Add(InnerTree);
			Nodes = new RadTreeNodeCollection(this, null);
		}

		internal TreeView InnerTree { get; }
		public RadTreeNodeCollection Nodes { get; }
		public string ThemeName { get; set; } = "";
		public bool AllowPlusMinusAnimation { get; set; }
		public bool AutoCheckChildNodes { get; set; }
		public bool MultiSelect { get; set; }
		public int SpacingBetweenNodes { get; set; }
		public bool CheckBoxes { get => InnerTree.CheckBoxes; set => InnerTree.CheckBoxes = value; }

		public event TreeNodeCheckedEventHandler NodeCheckedChanged;

		/// <summary>A new list, on each read, of the checked nodes in depth-first order.</summary>
		public List<RadTreeNode> CheckedNodes {
			get {
				var list = new List<RadTreeNode>();
				CollectChecked(Nodes, list);
				return list;
			}
		}

		private static void CollectChecked(RadTreeNodeCollection nodes, List<RadTreeNode> list) {
			foreach (RadTreeNode node in nodes) {
				if (node.Checked) list.Add(node);
				CollectChecked(node.Nodes, list);
			}
		}

		protected virtual void OnNodeCheckedChanged(TreeNodeCheckedEventArgs e) => NodeCheckedChanged?.Invoke(this, e);
		internal void RaiseNodeCheckedChanged(RadTreeNode node) => OnNodeCheckedChanged(new TreeNodeCheckedEventArgs(node));

		protected override void OnBackColorChanged(EventArgs e) {
			base.OnBackColorChanged(e);
			InnerTree.BackColor = BackColor.A == 255 ? BackColor : SystemColors.Window;
		}

		protected override void OnForeColorChanged(EventArgs e) {
			base.OnForeColorChanged(e);
			InnerTree.ForeColor = ForeColor;
		}

		/// <summary>Shows the node and its subtree in the view at the given place.</summary>
		internal void Attach(RadTreeNode node, TreeNodeCollection target, int index) {
			node.TreeView = this;
			node.View = new TreeNode(node.Text) { Tag = node };
			target.Insert(index, node.View);
			ShowChecked(node);
			ShowImage(node);
			for (int i = 0; i < node.Nodes.Count; i++) Attach(node.Nodes[i], node.View.Nodes, i);
			if (node.Expanded) node.View.Expand();
		}

		internal static void Detach(RadTreeNode node) {
			node.View?.Remove();
			ClearView(node);
		}

		private static void ClearView(RadTreeNode node) {
			node.View = null;
			node.TreeView = null;
			foreach (RadTreeNode child in node.Nodes) ClearView(child);
		}

		internal void ShowChecked(RadTreeNode node) {
			if (node.View == null || node.View.Checked == node.Checked) return;
			bool was = showing;
			showing = true;
			try { node.View.Checked = node.Checked; } finally { showing = was; }
		}

		internal void ShowImage(RadTreeNode node) {
			if (node.View == null || (node.Image == null && images == null)) return;
			if (images == null) {
				images = new ImageList { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };
				images.Images.Add(new Bitmap(16, 16)); // index 0: blank, for nodes without an image
				InnerTree.ImageList = images;
			}
			int index = 0;
			if (node.Image != null && !imageIndex.TryGetValue(node.Image, out index)) {
				var icon = new Bitmap(16, 16);
				using (Graphics g = Graphics.FromImage(icon)) {
					g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					g.DrawImage(node.Image, 0, 0, 16, 16);
				}
				images.Images.Add(icon);
				index = imageIndex[node.Image] = images.Images.Count - 1;
			}
			node.View.ImageIndex = node.View.SelectedImageIndex = index;
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}

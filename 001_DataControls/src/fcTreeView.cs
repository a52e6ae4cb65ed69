/*
 * An owner-drawn, scrolling tree control. The constructor turns on double-buffered user painting,
 * takes the row height from the font, builds the plus and minus box images, and adds a hidden text
 * box for label editing. OnPaint shifts by the scroll position and calls OnPaintNode for each root
 * node in turn; each call returns the y where the next row starts, and the final y becomes the
 * scroll height. Mouse events are mapped to a node by GetNodeAt and passed to it in tree
 * coordinates, while keys move the selection or expand, collapse or edit the selected node.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DataControls
{
	/// <summary>
	/// An owner-drawn tree of fcTreeNode. Each node paints itself and its expanded children; the
	/// view scrolls, and turns the mouse and keys into the nodes' expand, collapse, select and
	/// label edit.
	/// </summary>
	[DefaultEvent("AfterSelect")]
	public class fcTreeView : UserControl
	{
		/// <summary>
		/// Row height in pixels, the font height plus 4; OnFontChanged recomputes it, painting
		/// passes it to every root node, and EnsureVisible uses it to test whether a row fits.
		/// </summary>
		internal int itemHeight;
		internal int itemIndent = 19;
		internal bool showLines = true;
		internal bool showRootLines = true;
		internal bool showPlusMin = true;

		private fcTreeNodeCollection nodes;
		private fcTreeNode selectedNode;
		private string pathSeparator = "\\";
		private ImageList imageList;
		private ImageList selectedImageList;
		private int imageIndex = -1;
		private int selectedImageIndex = -1;
		private Icon image;
		private Icon selectedImage;
		private int iconSize = 16;
		private bool hotTracking;
		private bool hideSelection = true;
		/// <summary>
		/// Nesting depth of BeginUpdate calls; OnPaint draws nothing while it is above zero.
		/// </summary>
		private int updateCount;
		/// <summary>
		/// One label editor shared by all nodes; the key and focus handlers find the edited node
		/// through its Tag and do nothing when the Tag is not a node.
		/// </summary>
		private TextBox editBox;

		private Pen treeLinePen = new Pen(SystemColors.GrayText) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot };
		private Pen gridLinePen = new Pen(Color.Transparent);
		private Brush selectedItemBackBrush = new SolidBrush(Color.FromArgb(196, 216, 240));
		private Brush foreBrush;

		public event fcTreeViewEventHandler AfterSelect;

		public fcTreeView()
		{
			// Double buffering with AllPaintingInWmPaint draws each frame off screen in one pass,
			// ResizeRedraw repaints on resize because rows span the client width, and Selectable
			// lets the control take focus for keys.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			AutoScroll = true;
			// With a font 13 pixels high, rows are 17 pixels apart.
			itemHeight = Font.Height + 4;
			nodes = new fcTreeNodeCollection(this);
			ExpandedBoxImage = BoxImage(false);
			CollapsedBoxImage = BoxImage(true);

			// The editor starts hidden and disabled, and EditBox turns it on.
			editBox = new TextBox();
			editBox.Visible = false;
			editBox.Enabled = false;
			editBox.BorderStyle = BorderStyle.FixedSingle;
			editBox.KeyDown += new KeyEventHandler(editBox_KeyDown);
			editBox.LostFocus += new EventHandler(editBox_LostFocus);
			Controls.Add(editBox);
		}

		/// <summary>
		/// The 9 by 9 box with a plus or a minus drawn left of a node that has children.
		/// </summary>
		private static fcRawBitmap BoxImage(bool plus)
		{
			// A square outline from 0 to 8, a horizontal bar at y 4 from x 2 to 6, and for plus a
			// vertical bar at x 4 from y 2 to 6.
			Bitmap b = new Bitmap(9, 9, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(b))
			{
				g.Clear(SystemColors.Window);
				g.DrawRectangle(SystemPens.GrayText, 0, 0, 8, 8);
				g.DrawLine(SystemPens.WindowText, 2, 4, 6, 4);
				if (plus)
					g.DrawLine(SystemPens.WindowText, 4, 2, 4, 6);
			}
			return new fcRawBitmap(b);
		}

		#region Properties
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public fcTreeNodeCollection Nodes
		{
			get { return nodes; }
		}

		[Browsable(false)]
		public fcTreeNode SelectedNode
		{
			get { return selectedNode; }
			set
			{
				// Selecting the node that is already selected returns early, so nothing scrolls or
				// repaints.
				if (selectedNode == value)
					return;
				// Only one node carries bSelected at a time: the old one is cleared before the new
				// one is set.
				if (selectedNode != null)
					selectedNode.bSelected = false;
				selectedNode = value;
				if (selectedNode != null)
				{
					selectedNode.bSelected = true;
					EnsureVisible(selectedNode);
				}
				Invalidate();
			}
		}

		public string PathSeparator
		{
			get { return pathSeparator; }
			set { pathSeparator = value; }
		}

		public ImageList ImageList
		{
			get { return imageList; }
			set { imageList = value; Invalidate(); }
		}

		public ImageList SelectedImageList
		{
			get { return selectedImageList; }
			set { selectedImageList = value; Invalidate(); }
		}

		public int ImageIndex
		{
			get { return imageIndex; }
			set { imageIndex = value; }
		}

		public int SelectedImageIndex
		{
			get { return selectedImageIndex; }
			set { selectedImageIndex = value; }
		}

		/// <summary>
		/// One icon for every node, in place of the ImageList.
		/// </summary>
		public Icon Image
		{
			get { return image; }
			set { image = value; Invalidate(); }
		}

		public Icon SelectedImage
		{
			get { return selectedImage; }
			set { selectedImage = value; Invalidate(); }
		}

		public int IconSize
		{
			get { return iconSize; }
			set { iconSize = value; }
		}

		public bool HotTracking
		{
			get { return hotTracking; }
			set { hotTracking = value; }
		}

		public bool HideSelection
		{
			get { return hideSelection; }
			set { hideSelection = value; Invalidate(); }
		}

		[Browsable(false)]
		public fcRawBitmap ExpandedBoxImage { get; set; }

		[Browsable(false)]
		public fcRawBitmap CollapsedBoxImage { get; set; }

		[Browsable(false)]
		public Pen TreeLinePen
		{
			get { return treeLinePen; }
			set { treeLinePen = value; Invalidate(); }
		}

		[Browsable(false)]
		public Pen GridLinePen
		{
			get { return gridLinePen; }
			set { gridLinePen = value; Invalidate(); }
		}

		[Browsable(false)]
		public Brush SelectedItemBackBrush
		{
			get { return selectedItemBackBrush; }
			set { selectedItemBackBrush = value; Invalidate(); }
		}

		[Browsable(false)]
		public Brush ForeBrush
		{
			get
			{
				// The brush is made lazily from ForeColor, and OnForeColorChanged clears it so the
				// next read picks up the new colour; this also drops a brush assigned through the
				// setter.
				if (foreBrush == null)
					foreBrush = new SolidBrush(ForeColor);
				return foreBrush;
			}
			set { foreBrush = value; Invalidate(); }
		}

		[Browsable(false)]
		public int ClientWidth
		{
			get { return ClientSize.Width; }
		}
		#endregion

		#region Events raised for the nodes
		protected internal virtual void OnBeforeCollapse(fcTreeViewCancelEventArgs e)
		{
		}

		protected internal virtual void OnAfterCollapse(fcTreeViewCancelEventArgs e)
		{
		}

		protected internal virtual void OnBeforeExpand(fcTreeViewCancelEventArgs e)
		{
		}

		protected internal virtual void OnAfterExpand(fcTreeViewCancelEventArgs e)
		{
		}

		protected internal virtual void OnBeforeSelect(fcTreeViewCancelEventArgs e)
		{
		}

		protected internal virtual void OnAfterSelect(fcTreeViewEventArgs e)
		{
			if (AfterSelect != null)
				AfterSelect(this, e);
		}
		#endregion

		#region Editing
		/// <summary>
		/// Shows the label editor over the given bounds (the tree's own coordinates) with the text.
		/// </summary>
		public virtual TextBox EditBox(Rectangle bounds, string text)
		{
			// AutoScrollPosition is zero or negative, so the offset turns tree coordinates into
			// client coordinates: a row at 200 with the view scrolled down 150 puts the editor at
			// 50.
			bounds.Offset(AutoScrollPosition);
			editBox.Bounds = bounds;
			editBox.Text = text;
			editBox.Enabled = true;
			editBox.Visible = true;
			editBox.SelectAll();
			return editBox;
		}

		private void editBox_KeyDown(object sender, KeyEventArgs e)
		{
			fcTreeNode node = editBox.Tag as fcTreeNode;
			if (node == null)
				return;
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				node.EndEdit(e.KeyCode == Keys.Escape);
				e.Handled = true;
			}
		}

		private void editBox_LostFocus(object sender, EventArgs e)
		{
			fcTreeNode node = editBox.Tag as fcTreeNode;
			// Losing focus ends an edit still in progress with the same argument that Enter
			// passes.
			if (node != null && node.IsEditing)
				node.EndEdit(false);
		}
		#endregion

		#region Painting
		public void BeginUpdate()
		{
			updateCount++;
		}

		public void EndUpdate()
		{
			// The count never goes below zero, so an unmatched EndUpdate does nothing, and only
			// the call that brings it to zero repaints.
			if (updateCount > 0 && --updateCount == 0)
				Invalidate();
		}

		/// <summary>
		/// Paints one node and its expanded children; returns the y below the last row painted.
		/// </summary>
		protected internal virtual int OnPaintNode(fcTreeNode node, Graphics g, int x, int y, int w, int h)
		{
			return node.Paint(g, x, y, w, h);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (updateCount > 0)
				return;
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			// After this shift, nodes paint in tree coordinates, with the first row at y 0.
			g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
			int y = 0;
			foreach (fcTreeNode n in nodes)
				y = OnPaintNode(n, g, 0, y, ClientWidth, itemHeight);
			// The painted height becomes the scroll extent, with width 0 so there is no horizontal
			// scrolling; it is assigned only when it changes.
			if (AutoScrollMinSize.Height != y)
				AutoScrollMinSize = new Size(0, y);
			base.OnPaint(e);
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			foreBrush = null;
			base.OnForeColorChanged(e);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			itemHeight = Font.Height + 4;
			base.OnFontChanged(e);
		}
		#endregion

		#region Mouse and keys
		/// <summary>
		/// The visible node on the row at the point (in client coordinates), or null.
		/// </summary>
		private fcTreeNode GetNodeAt(int x, int y)
		{
			// Only y is moved into tree coordinates; the first root whose ItemAt finds a node
			// wins.
			y -= AutoScrollPosition.Y;
			foreach (fcTreeNode n in nodes)
			{
				fcTreeNode found = n.ItemAt(x, y);
				if (found != null)
					return found;
			}
			return null;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Focus comes first so that keys reach the tree after a click.
			Focus();
			fcTreeNode node = GetNodeAt(e.X, e.Y);
			if (node != null)
				node.MouseDown(e.X - AutoScrollPosition.X, e.Y - AutoScrollPosition.Y, e.Button);
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			fcTreeNode node = GetNodeAt(e.X, e.Y);
			if (node != null)
				node.MouseMove(e.X - AutoScrollPosition.X, e.Y - AutoScrollPosition.Y, e.Button);
			base.OnMouseMove(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Returning true keeps the arrow keys from being used for focus navigation, so they
			// reach OnKeyDown.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Base runs first so that a KeyDown handler can set Handled and stop the tree's own
			// handling.
			base.OnKeyDown(e);
			if (e.Handled)
				return;
			fcTreeNode node = selectedNode;
			if (node == null)
			{
				// With nothing selected, only Down or Home does anything: it selects the first
				// root.
				if (nodes.Count > 0 && (e.KeyCode == Keys.Down || e.KeyCode == Keys.Home))
					nodes[0].IsSelected = true;
				return;
			}
			fcTreeNode next = null;
			switch (e.KeyCode)
			{
				case Keys.Up:
					next = node.PrevVisibleNode;
					break;
				case Keys.Down:
					next = node.NextVisibleNode;
					break;
				case Keys.Left:
					// A left arrow first folds the node, then moves to its parent.
					if (node.IsExpanded && node.Nodes.Count > 0)
						node.Collapse();
					else
						next = node.Parent;
					break;
				case Keys.Right:
					// Right expands a collapsed node that has children, or moves to the first
					// child when the node is already expanded; a leaf ignores it.
					if (!node.IsExpanded && node.Nodes.Count > 0)
						node.Expand();
					else if (node.Nodes.Count > 0)
						next = node.Nodes[0];
					break;
				case Keys.Add:
					node.Expand();
					break;
				case Keys.Subtract:
					node.Collapse();
					break;
				case Keys.Multiply:
					node.ExpandAll();
					break;
				case Keys.F2:
					node.BeginEdit();
					break;
				// Other keys return here, leaving e.Handled false.
				default:
					return;
			}
			if (next != null)
				next.IsSelected = true;
			e.Handled = true;
		}

		/// <summary>
		/// Scrolls so that the node's row, as last painted, is in view.
		/// </summary>
		private void EnsureVisible(fcTreeNode node)
		{
			// The top of the last painted row plus the negative scroll gives its client top. A row
			// partly out of view is scrolled to half a client height below the top, never above 0:
			// a row at 500 in a 200-high client scrolls to 400 and shows at 100. The X is negated
			// because AutoScrollPosition is read negative but set positive.
			int top = node.bounds.Top + AutoScrollPosition.Y;
			if (top < 0 || top + itemHeight > ClientSize.Height)
				AutoScrollPosition = new Point(-AutoScrollPosition.X, Math.Max(0, node.bounds.Top - ClientSize.Height / 2));
		}
		#endregion
	}
}

/*
 * A combo box whose drop-down list is replaced by a tree view, which is added to the parent's
 * controls and shown just below the box. Clicking the arrow area, or pressing Up, Down or F4 in
 * the box, opens the tree. Pressing Enter, double-clicking or moving focus away closes it and
 * keeps the choice. Escape, F4 in the tree, or another arrow click restores the ID held when the
 * tree opened. NodeChanged fires when the tree closes on a different node than it opened with, or
 * at once when SelectedNode changes while the tree is closed. Typing autocompletes against node
 * texts.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace DataControls
{
	[ToolboxItem(true)]
	[DesignTimeVisible(true)]
	[DefaultEvent("NodeChanged")]
	[DefaultProperty("DropHeight")]
	public class fcDropTree : System.Windows.Forms.ComboBox
	{
		public fcDropTree()
		{
			// The tree starts disabled. InitLayout places it on the parent, so the box must have a
			// parent by the time layout runs.
			tree = new fcTreeView();
			tree.Enabled = false;
			tree.HideSelection = false;
			tree.ImageIndex = -1;
			tree.Name = "tree";
			tree.SelectedImageIndex = -1;
			tree.TabIndex = 2;
			tree.TabStop = false;
			tree.Visible = true;
			tree.KeyDown  += new KeyEventHandler(tree_KeyDown);
			tree.AfterSelect +=new fcTreeViewEventHandler(tree_AfterSelect);
			tree.LostFocus +=new EventHandler(tree_LostFocus);
			tree.DoubleClick +=new EventHandler(tree_DoubleClick);
			InitializeComponent();
			dropped = false;
		}

		private bool dropped;
		/// <summary>
		/// The last ID written to the box's text; on close it is compared with lastID to decide
		/// whether NodeChanged fires.
		/// </summary>
		private Guid  id;
		/// <summary>
		/// The ID at the moment the tree was opened, restored by the cancel paths.
		/// </summary>
		private Guid  lastID;
		public fcTreeView tree;
		public int DropDownHeight
		{
			get {return dropHeight;}
			set {dropHeight = value;}
		}

		public bool Dropped
		{
			get { return dropped; }
			set 
			{
				// When opening, base.OnDropDown is called directly because this class overrides
				// OnDropDown to do nothing.
				if (value)
				{ 
					lastID  = ID;
					ResizeTree();
					tree.Visible = true;
					tree.Enabled = true;
					tree.BringToFront ();
					tree.Focus();
					dropped = true;
					base.OnDropDown (new EventArgs());
					return;
				}
				dropped = false;
				if (tree.Focused)
				{
					Focus();
				} 
				tree.Enabled = false;
				tree.Visible = false;
				// The cancel paths first set ID back to lastID, which also resets id, so a
				// cancelled drop raises no NodeChanged.
				if (!id.Equals(lastID))
				{
					if (NodeChanged != null)
					{
						fcTreeViewEventArgs fc = new fcTreeViewEventArgs((fcTreeNode) SelectedNode , TreeViewAction.ByMouse);
						NodeChanged (this, fc);
					}
				}
			}
					
		}

		public event fcTreeViewEventHandler NodeChanged;

		private int dropHeight = 100;

		public int Add(fcDataTreeNode node)
		{
			return tree.Nodes.Add((fcTreeNode) node);
		}

		public int Add(string text)
		{
			return tree.Nodes.Add((fcTreeNode) new fcDataTreeNode(text));
		}

		/// <summary>
		/// The text must already be lower-case. All direct children are checked for a prefix match
		/// before any subtree is searched, so a shallow match wins over a deeper one.
		/// </summary>
		private fcDataTreeNode FindChild(ICollection nodes, string text)
		{
			fcDataTreeNode n;
			foreach (fcDataTreeNode nd in nodes)
			{
				if (nd.Text.ToLower().StartsWith(text)) return nd;
			}
			foreach (fcDataTreeNode nd in nodes)
			{
				if (nd.Nodes.Count > 0)
				{
					n = FindChild(nd.Nodes, text);
					if (n != null) return n;
				}
			}
			return null;
		}

		/// <summary>
		/// A depth-first, pre-order search by ID; it returns null when no node carries that ID.
		/// </summary>
		private fcDataTreeNode FindNode(ICollection nodes, Guid ID)
		{
			fcDataTreeNode n;
			Guid nodeID;
			foreach (fcDataTreeNode nd in nodes)
			{
				nodeID = nd.ID;
				if (nodeID .Equals(ID)) return nd;
				if (nd.Nodes.Count > 0)
				{
					n = FindNode(nd.Nodes, ID);
					if (n != null) return n;
				}
			}
			return null;
		}

		/// <summary>
		/// Tries the node itself, then its parent's children and their subtrees. A top-level node
		/// that does not match gives null.
		/// </summary>
		private fcDataTreeNode FindSibling(fcDataTreeNode n, string text)
		{
			if (n.Text.ToLower().StartsWith(text)) return n;
			if (n.Parent != null) return FindChild(n.Parent.Nodes, text);
			return null;
		}

		public Guid  ID
		{
			// Guid.Empty when nothing is selected, or when the selection is not an fcDataTreeNode.
			get	
			{
				if (tree.SelectedNode == null)
					return Guid.Empty;
				try
				{
					return ((fcDataTreeNode) tree.SelectedNode).ID;
				}
				catch
				{
					return Guid.Empty;
				}
			}
			set	
			{
				// Selects the matching node and shows its full path when the tree has a path
				// separator, otherwise its text. An unknown ID clears the text.
				id = value;
				fcDataTreeNode n = FindNode(tree.Nodes, value);
				tree.SelectedNode = n;
				if (n == null)
				{
					Text = "";
				}
				else
				{
					if (tree.PathSeparator != null)
					{
						Text = n.FullPath; 
					}
					else
					{
						Text = n.Text ;
					}
				}
			}

		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// fcDropTree
			// 
			this.Name = "fcDropTree";
			this.Size = new System.Drawing.Size(224, 20);
			this.ResumeLayout(false);
		}

		protected override void InitLayout()
		{
			base.InitLayout ();
			// Requires Parent to be set. The tree is placed among the parent's controls so it can
			// cover the controls below the box.
			Parent.Controls.Add(tree);
			tree.SetBounds(Left, Bottom, DropDownWidth, DropDownHeight);
			tree.Visible = false;
		}

		/// <summary>
		/// Left empty so that DropDown is raised only from the Dropped setter.
		/// </summary>
		protected override void OnDropDown(EventArgs e)
		{}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (!(e.Alt | e.Shift | e.Control))
			{
				int s;
				switch (e.KeyCode)
				{
					case Keys.Cancel: 
						if (dropped) 
						{
							ID = lastID;
							Dropped = false;
							e.Handled = true;
							return;
						}
						break;
					case Keys.Back:
						// Backspace moves the selection start one character left and selects to
						// the end instead of deleting. In "London" with the caret at 3, it selects
						// four characters starting at 2, so the typed prefix shrinks by one.
						s = SelectionStart;
						if (s > 0) s--;
						Select(s, Text.Length - s);
						e.Handled = true;
						return;
					case Keys.Up:
					case Keys.Down:
					case Keys.F4:
						Dropped = true;
						e.Handled = true;
						return;
				}
			} 
			base.OnKeyDown (e);
		}

		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged (e);
			ResizeTree();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// The strip along the right edge, one scroll-bar width plus two pixels wide, is
			// treated as the arrow button.
			if (e.X >= Width - SystemInformation.VerticalScrollBarWidth - 2)
			{
				if (dropped)
				{
					ID = lastID;
					Dropped = false;
				}
				else
					Dropped = true;
				return;
			}
			base.OnMouseDown (e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			ResizeTree();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
			ResizeTree();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			// Uses only the text before the caret, lower-cased. Once that text contains a path
			// separator, autocompletion stops.
			string t = Text.ToLower().Substring(0, SelectionStart);
			if (tree.PathSeparator != null)
				if (t.IndexOf(tree.PathSeparator)>= 0)
					return;
			if (t == null || t.Length == 0) return;
			// Search order: the selected node and its siblings, then its children, then the whole
			// tree. If nothing matches, the current selection is kept.
			fcDataTreeNode n = tree.SelectedNode == null ? null : FindSibling(tree.SelectedNode as fcDataTreeNode, t);
			if (n == null) 
			{
				n = tree.SelectedNode == null ? null : FindChild(tree.SelectedNode.Nodes, t);
				if (n == null) n = FindChild(tree.Nodes, t);
			}
			if (n == null) n = SelectedNode;
			// Setting Text re-enters this method, and the Text != n.Text test stops the loop.
			// Typing "lo" with a node named "London" sets the text to "London" and selects "ndon",
			// so further typing replaces it.
			if (n != null && Text != n.Text)
			{
				if (SelectedNode != n) SelectedNode = n;
				Text = n.Text;
				if (Text.Length > t.Length)
					Select(t.Length, Text.Length - t.Length);
			}			
			base.OnTextChanged (e);
		}

		private void ResizeTree()
		{
			Rectangle r = new System.Drawing.Rectangle(Left, Bottom, DropDownWidth, DropDownHeight);
			// Skips SetBounds when the bounds have not changed.
			if (tree.Bounds != r) tree.SetBounds(r.Left, r.Top, r.Width, r.Height);
		}

		public fcDataTreeNode SelectedNode
		{
			get { return tree.SelectedNode as fcDataTreeNode; }
			set 
			{
				if (value != tree.SelectedNode)
				{
					tree.SelectedNode = value;
					// While the tree is dropped, NodeChanged waits until the tree closes.
					if (!dropped && NodeChanged != null)
					{
						fcTreeViewEventArgs fc = new fcTreeViewEventArgs((fcTreeNode) SelectedNode, TreeViewAction.Unknown);
						NodeChanged(this, fc);
					}
				}
			}
		}

		private void tree_AfterSelect(object sender, fcTreeViewEventArgs e)
		{
			// The text is updated only when the new selection differs from id.
			if (!id.Equals(ID))
			{
				id = ID;
				if (tree.PathSeparator != null)
				{
					Text = e.Node.FullPath; 
				}
				else
				{
					Text = e.Node.Text ;
				}
			}
		}

		private void tree_DoubleClick (object sender, EventArgs e)
		{
			if (dropped) Dropped = false;
		}

		private void tree_KeyDown(object sender, KeyEventArgs e)
		{
			if (!(e.Alt | e.Shift | e.Control))
			{
				switch (e.KeyCode)
				{
					case Keys.Escape:
                    case Keys.F4:
                        if (dropped)
                        {
                            ID = lastID;
                            Dropped = false;
                            e.Handled = true;
                            return;
                        }
						break;
					case Keys.Enter:
						if (dropped)
						{
							Dropped  = false;
							e.Handled = true;
							return;
						}
						break;
				}
			} 
			// Other keys are passed to the box's own key handling.
			base.OnKeyDown (e);
		}
		private void tree_LostFocus(object sender, EventArgs e)
		{
			if (dropped) Dropped = false;
		}

		protected override void WndProc(ref Message msg)
		{
			const int WM_LBUTTONDOWN = 0x0201;
			if (msg.Msg == WM_LBUTTONDOWN)
			{
				// LParam holds x in the low 16 bits and y above them. A click on the arrow area is
				// consumed and not passed to the base, so the native list does not open.
				long CoordValue = msg.LParam.ToInt64() ;
				int y = (int) (CoordValue >> 16);
				int x = (int) (CoordValue & 0xffff);
				Point p = new Point (x,y);
				if (p.X >= Width - SystemInformation.VerticalScrollBarWidth - 2)
				{
					if (dropped)
					{
						ID = lastID;
						Dropped = false;
					}
					else
						Dropped = true;
					msg.Result = IntPtr.Zero;
					return;
				}
			}
			base.WndProc (ref msg);
		}
	}

}

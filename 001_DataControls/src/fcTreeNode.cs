/*
 * Represents one node of an owner-drawn tree. Each node holds its text, icons, colors and
 * children, and reaches the owning fcTreeView through treeView for defaults, events, paint
 * settings and selection, so most members need treeView to be set. Children live in an
 * fcTreeNodeCollection, and the node uses its parent and container references to move itself among
 * siblings and levels. The tree view drives Paint, which records each node's bounds and returns
 * the next y; hit testing, mouse handling and text bounds read those bounds, so they only give
 * useful results after a paint. Expand, collapse and select raise before and after events on the
 * tree view, and the before event can cancel the change.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

namespace DataControls
{
	[DefaultProperty("Text")]
	public class fcTreeNode : ICloneable
	{
		/// <summary>
		/// Each constructor creates the child collection with this node as its owner. Image indexes
		/// keep their default of -1 unless given, which means the tree view's index is used.
		/// </summary>
		public fcTreeNode()
		{
			nodes = new fcTreeNodeCollection(this);
		}
		public fcTreeNode(string text)
		{
			nodes = new fcTreeNodeCollection(this);
			this.text = text;
		}
		public fcTreeNode(string text, int imageIndex, int selectedImageIndex)
		{
			nodes = new fcTreeNodeCollection(this);
			this.text = text;
			this.imageIndex = imageIndex;
			this.selectedImageIndex = selectedImageIndex;
		}

		public fcTreeNode(string text, fcTreeNode[] children)
		{
			nodes = new fcTreeNodeCollection(this);
			this.text = text;
			nodes.AddRange(children);
		}

		public fcTreeNode(string text, int imageIndex, int selectedImageIndex, fcTreeNode[] children)
		{
			nodes = new fcTreeNodeCollection(this);
			this.text = text;
			this.imageIndex = imageIndex;
			this.selectedImageIndex = selectedImageIndex;
			nodes.AddRange(children);
		}

		/// <summary>
		/// An empty color is replaced on first read by the tree view's back color and then cached,
		/// so later changes to the tree view no longer reach this node. Setting a new color clears
		/// the cached brush and repaints.
		/// </summary>
		public virtual Color BackColor 
		{
			get {
				if (backColor.IsEmpty)
				{
					backColor = treeView.BackColor;
				}
				return backColor;
			}  
			set {
				if (backColor.Equals(value))
				{
					return;
				}
			
				backColor = value;
				backBrush = null;
				Invalidate();
			}	    
		}

		/// <summary>
		/// Asks the tree view for an edit box over the text bounds and tags the box with this node;
		/// EndEdit finishes the edit.
		/// </summary>
		public virtual void BeginEdit() 
		{
			textBox = treeView.EditBox(this.TextBounds, text);
			textBox.Tag = this;
			textBox.Focus();
			bEditing = true;
		}		
		public virtual Rectangle Bounds {
			get {return this.bounds;}
			set {this.bounds = value;}
		}		
		public virtual bool CanDemote {
			// FirstNode is the first sibling in the containing collection, so this is true for any
			// node that has a previous sibling to become its parent.
			get {return (this.FirstNode != this);}
		}	
		/// <summary>
		/// Uses the same test as CanDemote: true whenever there is a previous sibling.
		/// </summary>
		public virtual bool CanMoveUp {
			get {return (this.FirstNode != this);}
		}	
		public virtual bool CanMoveDown {
			get {return (this.LastNode != this);}
		}	
		public virtual bool CanPromote {
			// Only a node with a parent can be promoted.
			get {return (this.Parent != null);}
		}	
		public virtual bool Checked 
		{
			get {return bChecked;} 
			set {
				if (bChecked == value)
				{
					return;
				}
			
				bChecked = value;
				Invalidate();
			}	    
		}		
		/// <summary>
		/// Copies fields one by one, including the parent and container references as they are, but
		/// not treeView. Children are cloned recursively into the copy's collection.
		/// </summary>
		public virtual object Clone() 
		{
			fcTreeNode node = new fcTreeNode(this.text, this.imageIndex, this.selectedImageIndex);
			node.backBrush = this.backBrush;
			node.backColor = this.backColor;
			node.bChecked = this.bChecked;
			node.bEditing = this.bEditing;
			node.bExpanded = this.bExpanded;
			node.bSelected = this.bSelected;
			node.bounds = this.bounds;
			node.container = this.container;
			node.font = this.font;
			node.foreBrush = this.foreBrush;
			node.foreColor = this.foreColor;
			node.image = this.image;
			node.parent = this.parent;
			node.selectedImage = this.selectedImage;
			node.tip = this.tip;
			node.Tag = this.Tag;
			foreach (fcTreeNode n in this.nodes)
			{
				((ArrayList)node.Nodes).Add(n.Clone());
			}
			return node;
		}		
		/// <summary>
		/// Does nothing when already collapsed. Unless events are suppressed, the BeforeCollapse
		/// handler can cancel. If the selected node lies in this subtree, or is this node,
		/// selection moves to this node, because the old selection becomes hidden.
		/// </summary>
		public virtual void Collapse() 
		{
			if (!bExpanded)
			{
				return;
			}
			fcTreeViewCancelEventArgs e = new fcTreeViewCancelEventArgs(this, false, TreeViewAction.Collapse);
			if (!bSuppressEvents)
			{
				treeView.OnBeforeCollapse(e);
				if (e.Cancel)
				{
					return;
				}
			}
			bExpanded = false;
			if (!bSuppressEvents)
			{
				treeView.OnAfterCollapse(e);
			}
			fcTreeNode selected = treeView.SelectedNode;
			while (selected != null && selected != this)
			{
				selected = selected.parent;
			}
			if (selected != null)
			{
				treeView.SelectedNode = this;
			}
			Invalidate();			
		}
		public virtual void CollapseAll() 
		{
			// Collapses this node first and then each descendant; every collapse can raise its own
			// events.
			Collapse();
			foreach (fcTreeNode n in nodes)
			{
				n.CollapseAll();
			}
		}
		public virtual fcTreeNodeCollection Container { 
			get {return this.container;}
		}		
		/// <summary>
		/// Appends the node to the end of its previous sibling's children. For example, demoting B
		/// among A, B, C leaves A with B as its last child, followed by C.
		/// </summary>
		public virtual void Demote() 
		{
			if (CanDemote)
			{
				fcTreeNodeCollection newCollection = this.PrevNode.Nodes;
				this.Container.Remove(this);
				newCollection.Add(this);
			}
			
		}
		/// <summary>
		/// Moves the node up one level, inserting it directly after its former parent.
		/// </summary>
		public virtual void Promote() 
		{
			if (CanPromote)
			{
				fcTreeNodeCollection newCollection = this.Parent.Container;
				int index = this.Parent.Index;
				this.Container.Remove(this);
				newCollection.Insert(index+1, this);
			}
		}
		/// <summary>
		/// Removing the node shifts later siblings down by one. For example, B at index 1 of A, B,
		/// C: removal gives A, C, and inserting at 2 gives A, C, B.
		/// </summary>
		public virtual void MoveDown() 
		{
			if (CanMoveDown)
			{
				fcTreeNodeCollection newCollection = this.Container;
				int index = this.Index;
				newCollection.Remove(this);
				newCollection.Insert(index+1, this);
			}
		}
		/// <summary>
		/// For example, B at index 1 of A, B, C: removal gives A, C, and inserting at 0 gives B, A,
		/// C.
		/// </summary>
		public virtual void MoveUp() 
		{
			if (CanMoveUp)
			{
				fcTreeNodeCollection newCollection = this.Container;
				int index = this.Index;
				newCollection.Remove(this);
				newCollection.Insert(index-1, this);
			}
		}
		/// <summary>
		/// Returns at once when no edit is active. Unless cancelled, the edit box text is written
		/// to the field directly, bypassing the Text setter and its Invalidate. Focus then returns
		/// to the tree view.
		/// </summary>
		public virtual void EndEdit(bool cancel) 
		{
			if (textBox == null || !bEditing)
			{
				return;
			}
			
			if (!cancel)
			{
				text = textBox.Text;
			}
			textBox.Visible = false;
			textBox.Enabled = false;
			treeView.Select();
			this.TreeView.Focus();
			textBox = null;
			bEditing = false;
		}
		public virtual void EnumerateNodes(ArrayList destination, fcTreeNodeCollection.TraversalType order) 
		{
			// Passes EnumerateNodeCallback to the child collection's Traverse, so every node
			// visited is appended to destination.
			this.nodes.Traverse(new fcTreeNodeCollection.TraversalCallback(EnumerateNodeCallback), destination, order);		
		}
		public static bool EnumerateNodeCallback(fcTreeNode node, object state)
		{
			// state must be an ArrayList; the callback always returns true.
			ArrayList list = state as ArrayList;
			list.Add(node);
			return true;
		}		
		/// <summary>
		/// Walks from the parent upward and expands each collapsed ancestor. An expansion cancelled
		/// by its handler leaves that ancestor collapsed, and the walk continues.
		/// </summary>
		public virtual void EnsureVisible() 
		{
			fcTreeNode node = parent;
			while (node != null)
			{
				if (!node.IsExpanded)
				{
					node.IsExpanded = true;
				}
				node = node.parent;
			}
		}
		public override bool Equals(object obj)
		{
			return base.Equals (obj);
		}
		public virtual void Expand() 
		{
			// Does nothing when already expanded; unless events are suppressed, the BeforeExpand
			// handler can cancel.
			if (bExpanded)
			{
				return;
			}

			fcTreeViewCancelEventArgs e = new fcTreeViewCancelEventArgs(this, false, TreeViewAction.Expand);
			if (!bSuppressEvents)
			{
				treeView.OnBeforeExpand(e);
				if (e.Cancel)
				{
					return;
				}
			}
			bExpanded = true;
			if (!bSuppressEvents)
			{
				treeView.OnAfterExpand(e);
			}

			Invalidate();
		}
		public virtual void ExpandAll()
		{
			Expand();
			foreach (fcTreeNode n in nodes)
			{
				n.ExpandAll();
			}
		}
		/// <summary>
		/// Depth-first search of this subtree by reference.
		/// </summary>
		public virtual fcTreeNode Find(fcTreeNode node)
		{
			if (this == node)
			{
				return this;
			}

			foreach (fcTreeNode n in nodes)
			{
				fcTreeNode found = n.Find(node);
				if (found != null)
				{
					return found;
				}
			}

			return null;
		}
		/// <summary>
		/// Walks from this node up to the root, comparing Tag by reference, and returns the nearest
		/// match, which may be this node.
		/// </summary>
		public virtual fcTreeNode FindAncestorWithTag(object tag) 
		{
			fcTreeNode p = this;
			while (p != null)
			{
				if (p.Tag == tag)
				{
					return p;
				}
				p = p.Parent;
			}
			return null;
		}
		/// <summary>
		/// Matches only the exact runtime type, so a subclass of tagType does not match.
		/// </summary>
		public virtual fcTreeNode FindAncestorWithTag(Type tagType) 
		{
			fcTreeNode p = this;
			while (p != null)
			{
				if (p.Tag != null && p.Tag.GetType() == tagType)
				{
					return p;
				}
				p = p.Parent;
			}
			return null;
		}
		/// <summary>
		/// Checks this node first, then all descendants depth-first, comparing Tag by reference.
		/// </summary>
		public virtual fcTreeNode FindChildWithTag(object tag) 
		{
			if (Tag == tag)
			{
				return this;
			}

			foreach (fcTreeNode n in nodes)
			{
				fcTreeNode found = n.FindChildWithTag(tag);
				if (found != null)
				{
					return found;
				}
			}

			return null;
		}
		/// <summary>
		/// FirstNode and LastNode are the first and last siblings in the containing collection, not
		/// children.
		/// </summary>
		public virtual fcTreeNode FirstNode {
			get {return this.container[0];}
		}
		/// <summary>
		/// Falls back to the tree view and caches in the same way as BackColor, clearing the cached
		/// text brush on change.
		/// </summary>
		public virtual Color ForeColor 
		{
			get {
				if (foreColor.IsEmpty)
				{
					foreColor = treeView.ForeColor;
				}
				return foreColor;
			}
			set {
				if (foreColor.Equals(value))
				{
					return;
				}
				foreColor = value;
				foreBrush = null;
				Invalidate();
			}	    
		}
		/// <summary>
		/// Joins the texts from the root down with the tree view's separator, or with nothing when
		/// there is no tree view. For example, C under B under A with separator "/" gives "A/B/C".
		/// </summary>
		public virtual string FullPath 
		{
			get {
				string path = this.Text;
				string separator = (treeView != null) ? treeView.PathSeparator : String.Empty;
				fcTreeNode node = this.Parent;
				while (node != null)
				{
					path = node.Text + separator + path;
					node = node.Parent;
				}
				return path;
			} 
		}				
		/// <summary>
		/// The hash comes from FullPath, so it changes when this node or an ancestor is renamed or
		/// moved; Equals remains reference equality.
		/// </summary>
		public override int GetHashCode()
		{
			return this.FullPath.GetHashCode();
		}		
		/// <summary>
		/// With subtrees, counts what EnumerateNodes collects; without them, counts only direct
		/// children.
		/// </summary>
		public virtual int GetNodeCount(bool includeSubTrees) 
		{
			if (includeSubTrees)
			{
				ArrayList nodeSet = new ArrayList();
				this.EnumerateNodes(nodeSet, fcTreeNodeCollection.TraversalType.DepthFirst);
				return nodeSet.Count;
			}
			else
			{
				return this.Nodes.Count;
			}
		}
		/// <summary>
		/// Built lazily. A tree-view icon takes precedence and is scaled to TreeView.IconSize;
		/// otherwise the image at ImageIndex in the tree view's image list is used when it is in
		/// range. The result is cached until ImageIndex changes. Setting only repaints when the
		/// node is selected.
		/// </summary>
		public virtual fcRawBitmap Image 
		{
			get {
				
				if (image == null)
				{
					Icon icon = treeView.Image;
					if (icon != null)
					{
						int dim = TreeView.IconSize;
						image = new fcRawBitmap(icon, dim, dim);
					}
					else
					{
						ImageList list = treeView.ImageList;
						if (list != null && this.ImageIndex >= 0 && imageIndex < list.Images.Count)
						{
							image = new fcRawBitmap(list.Images[imageIndex]);
						}
					}
				}
				return image;
			}  
			set {
				if (image == value)
				{
					return;
				}
				image = value;
				if (bSelected)
				{
					Invalidate();
				}
			}	    
		}
		/// <summary>
		/// A negative index is replaced on read by the tree view's index and cached. Setting a new
		/// index drops the cached image and repaints only when the node is unselected, since only
		/// then is Image drawn.
		/// </summary>
		public virtual int ImageIndex 
		{
			get {
				if (imageIndex < 0)
				{
					imageIndex = treeView.ImageIndex;
				}
				return imageIndex;
			}  
			set {
				if (imageIndex == value)
				{
					return;
				}
				imageIndex = value;
				image = null;
				if (!bSelected)
				{
					Invalidate();
				}
			}	    
		}
		public virtual int Index {
			get {return container.IndexOf(this);}
		}	
		/// <summary>
		/// Passes the request up to the root, which invalidates the whole tree view; a root with no
		/// tree view does nothing.
		/// </summary>
		internal virtual void Invalidate() 
		{
			if (parent != null)
			{
				parent.Invalidate();
			}
			else if (treeView != null)
			{
				treeView.Invalidate();
			}
		}
		public virtual bool IsEditing 
		{
			get {return bEditing;} 
			// Setting true starts an edit; setting false ends it and keeps the edited text.
			set {
				if (bEditing == value)
				{
					return;
				}			
				if (value)
				{
					BeginEdit();
				}
				else
				{
					EndEdit(false);
				}
			}	    
		}
		public virtual bool IsExpanded 
		{
			get {return bExpanded;} 
			// Goes through Expand and Collapse so that their events fire.
			set {
				if (bExpanded == value)
				{
					return;
				}			
				if (value)
				{
					Expand();
				}
				else
				{
					Collapse();
				}
			}	    
		}
		public virtual bool IsSelected 
		{
			get {return bSelected;} 
			// Selecting raises BeforeSelect, which can cancel. It then expands the ancestors so
			// the node shows, makes the node the tree view's selection and raises AfterSelect.
			// Deselecting only clears the flag and raises no events.
			set {
				if (bSelected == value)
				{
					return;
				}
				if (value)
				{
					// attempt to select the node
					fcTreeViewCancelEventArgs e = new fcTreeViewCancelEventArgs(this, false, TreeViewAction.Unknown);
					treeView.OnBeforeSelect(e);
					if (e.Cancel)
					{
						return;
					}
					bSelected = true;
					EnsureVisible();
					treeView.SelectedNode = this;
					treeView.OnAfterSelect(e);
				}
				else
				{
					bSelected = false;
				}			
				Invalidate();
			}	    
		}
		/// <summary>
		/// True when every ancestor is expanded, so a root is always visible; the node's own
		/// expansion does not count.
		/// </summary>
		public virtual bool IsVisible {
			get {
				fcTreeNode node = this.parent;
				while (node != null)
				{
					if (!node.IsExpanded)
					{
						return false;
					}
					node = node.parent;
				}
				return true;
			}
		}
		/// <summary>
		/// Hit test by y only, against the bounds from the last Paint; x is passed down but never
		/// compared. Expanded children are searched in order, and the first node whose row contains
		/// y wins.
		/// </summary>
		public virtual fcTreeNode ItemAt(int x, int y) 
		{
			if (y >= bounds.Top && y < bounds.Top + treeView.itemHeight)
			{
				// this is the node
				return this;
			}
			
			// check children nodes
			if (bExpanded && nodes.Count > 0)
			{
				foreach (fcTreeNode n in nodes)
				{
					fcTreeNode found = n.ItemAt(x, y);
					if (found != null)
					{
						return found;
					}
				}
			}			
			// must not have found it
			return null;
		}
		public virtual fcTreeNode LastNode {
			get {return this.container[this.container.Count - 1];}
		}
		/// <summary>
		/// Works on the sibling group that contains this node: takes the last sibling and, while it
		/// is expanded with children, steps into that node's last child, giving the lowest visible
		/// node of the group.
		/// </summary>
		public virtual fcTreeNode LastVisibleNode {
			get {
				fcTreeNode n = this.LastNode;
				if (n.IsExpanded && n.Nodes.Count > 0)
				{
					return n.Nodes[0].LastVisibleNode;
				}
				else
				{
					return n;
				}
			}
		}
		/// <summary>
		/// A click within 4 pixels of the centre of the indent column toggles expansion; a click
		/// anywhere else selects the node. For example, with bounds.Left 20, itemIndent 16,
		/// itemHeight 18 and Top 40, that zone covers x 24 to 32 and y 45 to 53.
		/// </summary>
		internal virtual void MouseDown(int x, int y, MouseButtons button) 
		{
			int left = bounds.Left + treeView.itemIndent/2;
			int top = bounds.Top + treeView.itemHeight/2;			
			if (x >= left-4 && x <= left+4 && y >= top-4 && y <= top+4)
			{
				IsExpanded = !IsExpanded;
			}
			else			
			{
				IsSelected = true;
			}
		}
		internal virtual void MouseMove(int x, int y, MouseButtons button) 
		{
			int left = bounds.Left + treeView.itemIndent/2;
			int top = bounds.Top + treeView.itemHeight/2;			
			// Uses the same zone as MouseDown, but only when the node has children. Over the zone
			// the cursor resets; to its right, the hand cursor shows when hot tracking is on.
			if (nodes.Count > 0 && x >= left-4 && x <= left+4 && y >= top-4 && y <= top+4)
			{
				// over the "+/-" icon
				treeView.Cursor = null;
			}
			else 
			if (x > left+4)
			{
				if (treeView.HotTracking)
				{
					treeView.Cursor = Cursors.Hand;
				}
				else
				{
					treeView.Cursor = null;
				}
			}
		}
		/// <summary>
		/// Returns null after the last sibling.
		/// </summary>
		public virtual fcTreeNode NextNode {
			get {
				int idx = Index+1;
				if (idx >= container.Count)
				{
					return null;
				}
				else
				{
					return container[idx];
				}
			}
		}
		/// <summary>
		/// Builds a chain from this node up to the root, restarting it at each collapsed ancestor.
		/// The chain therefore begins at the highest collapsed ancestor, or at this node when every
		/// ancestor is expanded. The first entry steps into its first child when expanded;
		/// otherwise the result is the next sibling of the first entry or of the nearest ancestor
		/// that has one, and null after the last visible node.
		/// </summary>
		public virtual fcTreeNode NextVisibleNode {
			get {
				fcTreeNode current = this;
				
				ArrayList up = new ArrayList();
				up.Add(current);
				while (current.parent != null)
				{
					current = current.parent;
					if (!current.IsExpanded)
					{
						up.Clear();
					}
					up.Add(current);
				}

				bool canGoUp = true;
				foreach (fcTreeNode n in up)
				{
					if (canGoUp && n.IsExpanded && n.Nodes.Count > 0)
					{
						return n.Nodes[0];
					}
					fcTreeNode next = n.NextNode;
					if (next != null)
					{
						return next;
					}
					canGoUp = false;					
				}

				return null;				
			}
		}
		/// <summary>
		/// Falls back to the tree view's font on first read and caches it.
		/// </summary>
		public virtual Font NodeFont 
		{
			get {
				if (font == null)
				{
					font = treeView.Font;
				}
				return font;
			}  
			set {
				if (font == value)
				{
					return;
				}
				font = value;
				Invalidate();
			}	    
		}
		public virtual fcTreeNodeCollection Nodes { 
			get {return this.nodes;}
		}
		/// <summary>
		/// Records this row's bounds from x to w, where w is a right edge rather than a width, with
		/// height h. It then draws connector lines, the plus/minus box, the icon, the selection
		/// fill, the text and a grid line, and paints expanded children through the tree view one
		/// indent further right. Returns the y just below the last row drawn, which the caller
		/// passes to the next node.
		/// </summary>
		internal virtual int Paint(Graphics g, int x, int y, int w, int h) 
		{
			bounds = new Rectangle(x, y, w-x, h);
			y += bounds.Height;
	
			x += treeView.itemIndent;
			
			bool visible = this.IsVisible;
			bool showLines = treeView.showLines;
			bool showRootLines = treeView.showRootLines;
			fcRawBitmap box = bExpanded ? treeView.ExpandedBoxImage : treeView.CollapsedBoxImage;
			int boxOffset = (treeView.itemIndent - box.Bitmap.Width) /2;
			// The box is centred in the indent column and vertically in the row. For example, with
			// itemIndent 16, a 9 by 9 box and h 18 at (20, 40): left 23, horizMid 27, atRight 31,
			// leftMid 11, top 44, vertMid 48, atBottom 52.
			int centerOffset = (h-box.Bitmap.Height)/2;
			int left = bounds.Left+boxOffset;
			int horizMid = left + box.Bitmap.Width/2;
			int atRight = horizMid + box.Bitmap.Width/2;
			int leftMid = horizMid - treeView.itemIndent;
			int top = bounds.Top + centerOffset;
			int vertMid = top + box.Bitmap.Height/2;
			int atBottom = vertMid + box.Bitmap.Height/2;			
			Pen p = treeView.TreeLinePen;
			if (visible && treeView.Visible)
			{
				bool hasButton = treeView.showPlusMin && nodes.Count > 0;
				
				if (hasButton)
				{
					g.DrawImage(box.Bitmap, left, top);
					if (showLines)
					{
						g.DrawLine(p, atRight, vertMid, atRight+3, vertMid);
						if (parent != null)
						{
							g.DrawLine(p, leftMid, vertMid, left, vertMid);
						}
						else if (showRootLines)
						{
							g.DrawLine(p, bounds.Left, vertMid, left, vertMid);
						}
					}
				}
				else
				{
					if (showLines)
					{
						if (parent != null)
						{
							g.DrawLine(p, leftMid, vertMid, atRight+3, vertMid);
						}
						else if (showRootLines)
						{
							g.DrawLine(p, bounds.Left, vertMid, atRight+3, vertMid);
						}
					}
				}			
			}			
	
			// The vertical connector rises to the parent's box bottom, or for a root to the
			// previous root's middle, by subtracting the distance between the two rows' tops. It
			// is drawn even when this node is hidden.
			if (showLines)
			{
				if (parent != null)
				{
					g.DrawLine(p, leftMid, atBottom - (bounds.Top - parent.bounds.Top), leftMid, vertMid);
				}
				else if (showRootLines) 
				{
					if (Index > 0)
					{
						g.DrawLine(p, bounds.Left, vertMid - (bounds.Top - PrevNode.bounds.Top), bounds.Left, vertMid);
					}
				}
			}			
			
			if (visible)
			{
				Rectangle textBounds = this.TextBounds;
				// The icon is drawn just left of the text bounds, using SelectedImage when the
				// node is selected.
				fcRawBitmap img = bSelected ? this.SelectedImage : this.Image;
				if (img != null)
				{
					g.DrawImage(img.Bitmap, textBounds.Left-img.Bitmap.Width, bounds.Top + (bounds.Height-img.Bitmap.Height)/2);
				}
	
				if (bSelected)
				{				
					g.FillRectangle(treeView.SelectedItemBackBrush, textBounds);
				}
				
				System.Drawing.StringFormat fmt = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap);
				if (text != null)
				{
					Font nodeFont = this.NodeFont;
					if (foreBrush == null)
					{
						foreBrush = new SolidBrush(this.ForeColor);
					}
					// The text is centred vertically using its measured height and clipped to one
					// font line.
					SizeF sz = g.MeasureString(text, nodeFont, textBounds.Width, fmt);
					textBounds = new Rectangle(textBounds.X, bounds.Top+((int)(h-sz.Height))/2, textBounds.Width, nodeFont.Height);
					g.DrawString(text, nodeFont, foreBrush, textBounds, fmt);
				}
								
				// The grid line spans the full client width along the bottom of the row.
				g.DrawLine(treeView.GridLinePen, 0, y, treeView.ClientWidth, y);
			}			
			
			// Children are painted only when this node is expanded; each child's own visibility
			// test decides what it draws.
			if (bExpanded)
			{
				foreach (fcTreeNode n in nodes)
				{
					y = treeView.OnPaintNode(n, g, x, y, w, h);
				}
			}
			
			return y;
		}
		public virtual fcTreeNode Parent {
			get {return this.parent;}
		}
		public virtual fcTreeNode PrevNode {
			get {
				int idx = Index-1;
				if (idx < 0)
				{
					return null;
				}
				else
				{
					return container[idx];
				}
			}
		}	
		public virtual fcTreeNode PrevVisibleNode {
			get {
				fcTreeNode current = this;
				
				ArrayList up = new ArrayList();
				up.Add(current);
				while (current.parent != null)
				{
					current = current.parent;
					if (!current.IsExpanded)
					{
						up.Clear();
					}
					up.Add(current);
				}

				// Only the first chain entry is used, because every branch returns. The result is
				// its previous sibling (or the lowest visible node inside that sibling when it is
				// expanded), or else its parent, which is null for a root.
				foreach (fcTreeNode n in up)
				{
					fcTreeNode prev = n.PrevNode;
					if (prev != null)
					{
						if (prev.IsExpanded && prev.Nodes.Count > 0)
						{
							return prev.Nodes[0].LastVisibleNode;
						}
						else
						{
							return prev;
						}
					}
					else
					{
						return n.parent;
					}
				}

				return null;					
			}
		}
		public virtual void Remove() 
		{
			// Needs container to be set; the removal itself is done by the collection.
			container.Remove(this);
		}
		public virtual int SelectedImageIndex 
		{
			// Works like ImageIndex, but repaints only when the node is selected, since only then
			// is SelectedImage drawn.
			get {
				if (selectedImageIndex < 0)
				{
					selectedImageIndex = treeView.SelectedImageIndex;
				}
				return selectedImageIndex;
			}  
			set {
				if (selectedImageIndex == value)
				{
					return;
				}
				selectedImageIndex = value;
				selectedImage = null;
				if (bSelected)
				{
					Invalidate();
				}
			}	    
		}
		public virtual fcRawBitmap SelectedImage 
		{
			get {
				// Falls back from the tree view's selected icon to its selected image list, and
				// then to its main image list.
				if (selectedImage == null)
				{
					Icon icon = treeView.SelectedImage;
					if (icon != null)
					{
						int dim = TreeView.IconSize;
						selectedImage = new fcRawBitmap(icon, dim, dim);
					}
					else
					{
						ImageList list = treeView.SelectedImageList;
						if (list == null)
						{
							list = TreeView.ImageList;
						}
						if (list != null && this.SelectedImageIndex >= 0 && selectedImageIndex < list.Images.Count)
						{
							selectedImage = new fcRawBitmap(list.Images[selectedImageIndex]);
						}
					}
				}
				return selectedImage;
			}  
			set {
				if (selectedImage == value)
				{
					return;
				}
				selectedImage = value;
				if (bSelected)
				{
					Invalidate();
				}
			}	    
		}
		protected virtual bool SuppressEvents {
			get {return bSuppressEvents;}
			set {bSuppressEvents = value;}
		}
		
		public virtual String Text 
		{
			get {return text;} 
			set {
				if (text == value)
				{
					return;
				}
				text = value;
				Invalidate();
			}	    
		}
		/// <summary>
		/// Moves the row's left edge right by the current icon width, and by the box width plus 2
		/// when plus/minus boxes are shown. For example, with Left 20, width 200, a 16-pixel icon
		/// and a 9-pixel box, the result starts at 47 and is 173 wide.
		/// </summary>
		public virtual Rectangle TextBounds 
		{
			get {
				int indent = 0;
				fcRawBitmap img = bSelected ? this.SelectedImage : this.Image;
				if (img != null)
				{
					indent += img.Bitmap.Width;
				}
				if (treeView.showPlusMin)
				{
					indent += treeView.CollapsedBoxImage.Bitmap.Width + 2;
				}
				
				return new Rectangle(bounds.Left+indent, bounds.Top, bounds.Width-indent, bounds.Height); 
			}  
		}		
		public virtual void Toggle() 
		{
			IsExpanded = !IsExpanded;
		}	
		public virtual string Tooltip 
		{
			get {
				// Falls back to the node text when no tip is set.
				if (tip != null) 
				{
					return tip;
				}
				return text;
			} 
			set {
				tip = value;
			}	    
		}
		public override String ToString()
		{
			return FullPath;
		}
		public virtual fcTreeView TreeView 
		{
			get {return treeView;} 
			// Passes the tree view down to the child collection and to every descendant.
			set {
				if (treeView == value)
				{
					return;
				}
				treeView = value;
				nodes.tree = value;
				foreach (fcTreeNode n in nodes)
				{
					((fcTreeNode)n).TreeView = value;
				}
			}	    
		}		
		/// <summary>
		/// Pre-order list of this node plus the descendants reachable through expanded nodes; this
		/// node is added even if its ancestors are collapsed.
		/// </summary>
		public virtual void VisibleNodes(ArrayList destination) 
		{
			destination.Add(this);
			if (this.IsExpanded)
			{
				foreach (fcTreeNode n in nodes)
				{
					n.VisibleNodes(destination);
				}
			}
		}		
		
		/// <summary>
		/// An empty color, a null font or image, and a -1 index all mean the value is taken from
		/// the tree view on first read.
		/// </summary>
		internal Color backColor = Color.Empty;
		internal Brush backBrush;
		/// <summary>
		/// Backing flags for Checked, IsEditing, IsExpanded, IsSelected and SuppressEvents.
		/// </summary>
		internal bool bChecked, bEditing, bExpanded, bSelected, bSuppressEvents;
		internal Rectangle bounds;
		internal fcTreeNodeCollection container;
		internal Color foreColor = Color.Empty;
		internal Brush foreBrush;
		internal Font font;
		internal fcRawBitmap image;
		internal int imageIndex = -1;
		internal fcTreeNodeCollection nodes;
		internal fcTreeNode parent;
		internal fcRawBitmap selectedImage;
		internal int selectedImageIndex = -1;
		internal string text;
		internal string tip;
		internal TextBox textBox;
		internal fcTreeView treeView;
		public Object Tag;
	}
}

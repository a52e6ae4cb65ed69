/*
 * Builds and updates a tree of nodes that mirrors the rows of a DataTable. Each row's Guid id
 * column identifies its node, and an optional parent column nests the node under another row's
 * node. A root node, made with the column-configuration constructor, holds the column and icon
 * settings. The row constructor copies those settings from the root and attaches the new node
 * under its parent, or under the root when there is no match. OnRowChanged, called on the root,
 * keeps the tree in step with added, changed and deleted rows, and Reparent moves a node when its
 * parent value changes. Icons switch between the leaf, contracted and expanded indices as nodes
 * gain or lose children.
 */
using System;
using System.Data;
using System.Collections;

namespace DataControls
{
	public class fcDataTreeNode : fcTreeNode
	{
		public fcDataTreeNode(string text) : base(text)
		{
			id = Guid.NewGuid();
		}
		/// <summary>
		/// Root constructor: stores the settings that row nodes copy, gets a fresh Guid, and adds
		/// itself to container when one is given; both image indexes start at the leaf index.
		/// </summary>
		public fcDataTreeNode(IList container, string display, DataTable table, DataColumn id, DataColumn parent, DataColumn displayCol, int imageIndexWhenExpanded, int imageIndexWhenContracted, int imageIndexWhenLeaf, object tag) : base(display, imageIndexWhenLeaf, imageIndexWhenLeaf)
		{
			this.id = Guid.NewGuid();
			if (container != null)
				container.Add(this);

			this.table = table;
			this.idField = id;
			this.parentField = parent;
			this.displayField = displayCol;
			this.imageIndexWhenExpanded = imageIndexWhenExpanded;
			this.imageIndexWhenContracted = imageIndexWhenContracted;
			this.imageIndexWhenLeaf = imageIndexWhenLeaf;
			this.Tag = tag;

			this.SelectedImageIndex = imageIndexWhenLeaf;
			this.ImageIndex = imageIndexWhenLeaf;
		}

		/// <summary>
		/// Requires root to hold the column settings and the row's id column to hold a Guid,
		/// because the cast throws otherwise.
		/// </summary>
		public fcDataTreeNode(fcDataTreeNode root, DataRow row)
		{
			this.row = row;
			this.table = row.Table;
			this.idField = root.idField;
			this.parentField = root.parentField;
			this.displayField = root.displayField;
			this.imageIndexWhenLeaf = root.imageIndexWhenLeaf;
			this.imageIndexWhenExpanded = root.imageIndexWhenExpanded;
			this.imageIndexWhenContracted = root.imageIndexWhenContracted;
			this.Tag = root.Tag;

			this.Text = row[displayField].ToString();
			this.id = (Guid)row[idField];
			this.SelectedImageIndex = imageIndexWhenLeaf;
			this.ImageIndex = imageIndexWhenLeaf;
			fcDataTreeNode parent = root;
			// A row whose parent value is null, or whose parent id is not yet in the tree, goes
			// under the root; it stays there until a later Change action reparents it.
			if (parentField != null)
			{
				bool isNull = row.IsNull(parentField);
				Guid pid = isNull ? Guid.Empty : (Guid)row[parentField];
				parent = isNull ? root : root[pid];
				if (parent == null)
					parent = root;
			}
			parent.Nodes.Add(this);
			// A parent still showing the leaf icon has just gained its first child, so it switches
			// to the contracted icon.
			if (parent.ImageIndex == imageIndexWhenLeaf)
			{
				parent.ImageIndex = imageIndexWhenContracted;
				parent.SelectedImageIndex = imageIndexWhenContracted;
			}
		}

		/// <summary>
		/// Looks up the new parent from root by the row's current parent id; nothing moves when the
		/// node is already under that parent or the id points at the node itself.
		/// </summary>
		public void Reparent(fcDataTreeNode root)
		{
			fcDataTreeNode parent = root;
			if (!row.IsNull(parentField))
			{
				Guid pid = (Guid)row[parentField];
				parent = root[pid];
				if (parent == null)
					parent = root;
			}
			if (parent != this.Parent && parent != this)
			{
				// Clears the selection before the move and sets it back afterwards, so the node
				// stays selected across the move.
				bool sel = this.TreeView.SelectedNode == this;
				if (sel)
					this.TreeView.SelectedNode = null;
				fcDataTreeNode old = this.Parent as fcDataTreeNode;
				old.Nodes.Remove(this);
				// An old parent left with no children goes back to the leaf icon.
				if (old.Nodes.Count == 0)
				{
					old.ImageIndex = old.imageIndexWhenLeaf;
					old.SelectedImageIndex = old.imageIndexWhenLeaf;
				}
				parent.Nodes.Add(this);
				if (parent.ImageIndex == imageIndexWhenLeaf)
				{
					parent.ImageIndex = parent.IsExpanded ? imageIndexWhenExpanded : imageIndexWhenContracted;
					parent.SelectedImageIndex = parent.IsExpanded ? imageIndexWhenExpanded : imageIndexWhenContracted;
				}
				if (sel)
					this.TreeView.SelectedNode = this;
			}
		}

		/// <summary>
		/// Depth-first search of this subtree for the node whose id equals search; returns null
		/// when nothing matches.
		/// </summary>
		public fcDataTreeNode this [Guid search]
		{
			get
			{
				if (id == search)
					return this;
				foreach (fcDataTreeNode node in this.Nodes)
				{
					fcDataTreeNode found = node[search];
					if (found != null)
						return found;
				}
				return null;
			}
		}

		/// <summary>
		/// The same search, matching the DataRow by reference.
		/// </summary>
		public fcDataTreeNode this [DataRow search]
		{
			get
			{
				if (row == search)
					return this;
				foreach (fcDataTreeNode node in this.Nodes)
				{
					fcDataTreeNode found = node[search];
					if (found != null)
						return found;
				}
				return null;
			}
		}
		
		public Guid ID
		{
				get { return id; }
				set { id = value; }
		}

		/// <summary>
		/// Call on the root. For a detached row, the id becomes Guid.Empty and no existing node is
		/// looked up, so the detached row's fields are never read here.
		/// </summary>
		public void OnRowChanged(DataRowAction action, DataRow r)
		{
			Guid id = r.RowState == DataRowState.Detached ? Guid.Empty : (Guid)r[idField];
			fcDataTreeNode node = r.RowState == DataRowState.Detached ? null : this[r];
			switch (action)
			{
				// The new node attaches itself to the tree in its constructor.
				case DataRowAction.Add:
					node = new fcDataTreeNode(this, r);
					break;
				// Change finds the node by id rather than by row, refreshes its row and text, and
				// reparents it only when a parent column is configured.
				case DataRowAction.Change:
					node = this[id];
					if (node != null)
					{
						node.row = r;
						node.Text = r[displayField].ToString();
						if (parentField != null)
							node.Reparent(this);
					}
					break;
				// Delete uses the node that was found by row before the switch.
				case DataRowAction.Delete:
					if (node != null)
						node.Parent.Nodes.Remove(node);
					break;
			}
		}

		/// <summary>
		/// Returns this node followed by its whole subtree in pre-order. For example, a root with
		/// children A (which has child A1) and B gives root, A, A1, B.
		/// </summary>
		public ICollection Array()
		{
			ArrayList list = new ArrayList();
			list.Add(this);
			foreach (fcDataTreeNode child in this.Nodes)
				list.AddRange(child.Array());
			return list;
		}

		public DataRow Row { get { return row; } }
		public Type FormType { get { return this.Tag as Type; } }

		/// <summary>
		/// Copies this node and its subtree into container, keeping row, id and fore color. The
		/// copy is built with the root constructor, so each copy's icons start at the leaf index.
		/// </summary>
		public fcDataTreeNode Clone(IList container)
		{
			fcDataTreeNode node = new fcDataTreeNode(container, this.Text, this.table, this.idField, this.parentField, this.displayField, this.imageIndexWhenExpanded, this.imageIndexWhenContracted, this.imageIndexWhenLeaf, this.Tag);
			node.row = this.row;
			node.id = this.id;
			node.ForeColor = this.ForeColor;
			foreach (fcDataTreeNode child in this.Nodes)
				child.Clone(node.Nodes);
			return node;
		}

		/// <summary>
		/// row stays null on a root node; every node built from a root copies that root's column
		/// and icon settings.
		/// </summary>
		internal DataRow row;
		internal DataTable table;

		internal Guid id;
		internal DataColumn idField;
		internal DataColumn parentField;
		internal int imageIndexWhenExpanded;
		internal int imageIndexWhenContracted;
		internal int imageIndexWhenLeaf;

		internal DataColumn displayField;

	}
}

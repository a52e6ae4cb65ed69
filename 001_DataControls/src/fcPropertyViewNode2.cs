/*
 * Wraps one DevExpress tree-list node as a row of an fcPropertyView2, with the caption in column 0
 * and the value in column 1. Each wrapper appends its own node to the container's treeList1 and
 * stores itself in that node's Tag, which lets EnumerateIDs walk the tree and map IDs back to
 * wrappers. Type, limits, options, null permission, security level and tooltip are plain stored
 * settings. Dispose detaches the wrapper from its node.
 */
using System;
using System.Collections;
using DevExpress.XtraTreeList.Nodes;

namespace DataControls
{
	public class fcPropertyViewNode2:IDisposable
	{
		#region Technical

		internal	TreeListNode		treeNode;

		private		fcRowGuid			m_id;
		private		object				m_value;
		public		bool				IsDifferent = false;
		public		bool				dirty=false;
		private		fcPropertyView2		m_container;
		private		bool				m_enabled = true;
		private		bool				readOnly = false;
		public		ArrayList			options;
		private		fcPropertyCellTypes m_type = fcPropertyCellTypes.Text;
		private		object				m_min;
		private		object				m_max;
		private		bool				m_nullable = true;
		private		int					sLevel = 0;
		private		string				m_tooltip = null;

		public	fcRowGuid	ID
		{
			get
			{
				return m_id;
			}
			set
			{
				m_id = value;
			}
		}
		public	object		Value
		{
			get
			{
				return m_value;
			}
			set
			{
				m_value = value;
				// The value is mirrored into column 1, so this needs a live treeNode and throws
				// after Dispose.
				treeNode.SetValue(Container.treeList1.Columns[1], m_value);
			}
		}
		public	string		Text
		{
			get
			{
				// The getter returns the grid's display text for column 0, while the setter writes
				// the raw value.
				return treeNode.GetDisplayText(Container.treeList1.Columns[0]);
			}
			set
			{
				treeNode.SetValue(Container.treeList1.Columns[0], value);
			}
		}
		public	bool		Expanded
		{
			get
			{
				return treeNode.Expanded;
			}
			set
			{
				// A childless node cannot expand, so a temporary child with a null ID is added,
				// the node expanded, and the child removed again.
				if (value & treeNode.Nodes.Count == 0)
				{
					Add(null, "dummy");
					treeNode.Expanded = value;
					treeNode.Nodes.Clear();
					return;
				}

				treeNode.Expanded = value;
			}
		}
		public	fcPropertyView2	Container
		{
			get
			{
				return m_container;
			}
		}
		public	bool				Enabled
		{
			get
			{
				return m_enabled;
			}
			set
			{
				m_enabled = value;
			}
		}
		public	bool				ReadOnly
		{
			get
			{
				return readOnly;
			}
			set
			{
				readOnly = value;
			}
		}
		#endregion

		public fcPropertyViewNode2(fcPropertyView2 container, fcRowGuid id, string text)
		{
			m_container = container;
			options		= new ArrayList();
			// A parent ID of -1 appends the node at the root level of treeList1.
			treeNode	= container.treeList1.AppendNode(new object[]{text, null}, -1);
			// EnumerateIDs casts every child's Tag back to this type. A node added to treeList1
			// any other way is passed over there.
			treeNode.Tag= this;
			ID			= id;
		}
		public fcPropertyViewNode2(fcPropertyView2 container, fcRowGuid id, string text, TreeListNode parent)
		{
			m_container	= container;
			options		= new ArrayList();
			// Add passes its own node here, so the new row becomes its child.
			treeNode	= container.treeList1.AppendNode(new object[]{text, null}, parent);
			treeNode.Tag= this;
			ID			= id;
		}

		/// <summary>
		/// Depth first, a parent is stored before its children, so on a duplicate ID the last node
		/// visited wins; a null ID makes the Hashtable indexer throw.
		/// </summary>
		public void	EnumerateIDs(Hashtable destination)
		{
			destination[ID] = this;

			foreach(TreeListNode item in treeNode.Nodes)
			{
				// A disposed child has no wrapper left and is passed over.
				fcPropertyViewNode2 child = item.Tag as fcPropertyViewNode2;
				if (child != null)
					child.EnumerateIDs(destination);
			}
		}
		public fcPropertyViewNode2	Add(fcRowGuid id, string text)
		{
			return new fcPropertyViewNode2(Container, id, text, this.treeNode);
		}
		public void AddOption(string option)
		{
			options.Add(option);
		}

		public fcPropertyCellTypes	Type
		{
			get
			{
				return m_type;
			}
			set
			{
				m_type = value;
			}
		}
		public object				MinimumValue
		{
			get
			{
				return m_min;
			}
			set
			{
				m_min = value;
			}
		}
		public	object				MaximumValue
		{
			get
			{
				return m_max;
			}
			set
			{
				m_max = value;
			}
		}
		public	bool				AllowNull
		{
			get
			{
				return m_nullable;
			}
			set
			{
				m_nullable = value;
			}
		}
		public int SecurityLevel
		{
			get
			{
				return sLevel;
			}
			set
			{
				sLevel = value;
			}
		}
		public string				Tooltip
		{
			get
			{
				return m_tooltip;
			}
			set
			{
				m_tooltip = value;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Clearing the Tag first makes EnumerateIDs skip this node; the node itself stays in
			// treeList1.
			treeNode.Tag = null;
			treeNode = null;
			m_value = null;
		}

		#endregion
	}
}

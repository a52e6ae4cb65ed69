/*
 * A node list, owned either by a tree node or directly by the tree. Adding or inserting a node
 * links it back to this collection, the tree and the parent node, and any change invalidates the
 * tree so it repaints. Traverse walks the hierarchy recursively through each node's own child
 * collection. It stops everywhere as soon as the callback returns false.
 */
namespace DataControls
{
	using System.Collections;
	using System.Windows.Forms;

	public class fcTreeNodeCollection : ArrayList
	{			
		public delegate bool TraversalCallback(fcTreeNode node, object state); 

		internal fcTreeNode node;
		internal fcTreeView tree;
		
		public enum TraversalType
		{
			DepthFirst,
			Shallow,
			LeavesFirst
		}
	
		/// <summary>
		/// The tree is copied from the parent node at construction. The root collection's
		/// constructor leaves node null, so nodes added there get a null parent.
		/// </summary>
		public fcTreeNodeCollection(fcTreeNode parent)
		{
			this.node = parent;
			this.tree = parent.treeView;
		}
	
		public fcTreeNodeCollection(fcTreeView parent)
		{
			this.tree = parent;
		}
		
		/// <summary>
		/// Hides only the getter. The inherited setter still stores any object, and an element that
		/// is not an fcTreeNode reads back as null.
		/// </summary>
		public new fcTreeNode this[int index]
		{
			get
			{
				return base[index] as fcTreeNode;
			}
		}

		/// <summary>
		/// Only this overload links the node. The inherited Add(object) stays reachable through an
		/// ArrayList reference and skips the linking.
		/// </summary>
		public int Add(fcTreeNode value) 
		{
			value.container = this;
			value.TreeView = tree;
			value.parent = node;
			if (tree != null)
			{
				this.tree.Invalidate();
			}
			return base.Add(value);
		}

		public fcTreeNode Add(string text) 
		{
			fcTreeNode value = new fcTreeNode(text);
			Add(value);
			return value;
		}

				
		/// <summary>
		/// The foreach casts each element, so any item that is not an fcTreeNode throws
		/// InvalidCastException, after earlier items have already been added.
		/// </summary>
		public override void AddRange(System.Collections.ICollection c)
		{
			foreach (fcTreeNode tn in c)
			{
				Add(tn);
			}
		}
		
		public override void Insert(int index, object value)
		{
			// A value that is not an fcTreeNode becomes null here and fails on the next line,
			// before anything is inserted.
			fcTreeNode tn = value as fcTreeNode;
			tn.container = this;
			tn.TreeView = tree;
			tn.parent = node;
			if (tree != null)
			{
				this.tree.Invalidate();
			}
			base.Insert(index, value);
		}

		/// <summary>
		/// Removal leaves the node's container, parent and TreeView links unchanged.
		/// </summary>
		public override void Remove(object obj)
		{
			base.Remove(obj);
			if (tree != null)
			{
				this.tree.Invalidate();
			}
		}
        
		public override void RemoveAt(int index)
		{
			base.RemoveAt(index);
			if (tree != null)
			{
				this.tree.Invalidate();
			}
		}
		

		public bool Traverse(TraversalCallback callback, object state, 
			TraversalType type)
		{

			// For a root A with children B and C: DepthFirst visits A, B, C; LeavesFirst visits B,
			// C, A; Shallow visits only A. A type value not listed visits nothing and returns
			// true.
			switch (type)
			{
				case TraversalType.LeavesFirst:
					foreach (fcTreeNode tn in this)
					{
						// Recursion relies on every node having a non-null nodes collection. A
						// false from any depth propagates all the way up.
						if (!tn.nodes.Traverse(callback, state, type))
						{
							return false;
						}
						
						if (!callback(tn, state))
						{
							return false;
						}
					}
					break;
				case TraversalType.DepthFirst:
					foreach (fcTreeNode tn in this)
					{
						if (!callback(tn, state))
						{
							return false;
						}
						if (!tn.nodes.Traverse(callback, state, type))
						{
							return false;
						}
					}
					break;
				case TraversalType.Shallow:
					foreach (fcTreeNode tn in this)
					{
						if (!callback(tn, state))
						{
							return false;
						}
					}
					break;
			}
			return true;
		}
		
	}

}

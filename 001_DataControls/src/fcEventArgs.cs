/*
 * Event arguments for tree node events. The base class carries the node and the action, which
 * defaults to TreeViewAction.Unknown when none is given. The cancel variant adds a public Cancel
 * field that handlers can write.
 */
namespace DataControls
{
	using System;
	using System.Windows.Forms;

	public class fcTreeViewEventArgs
	{
		private fcTreeNode node;
		private TreeViewAction action;
		
		public fcTreeViewEventArgs(fcTreeNode node)
		{
			this.node = node;
			this.action = TreeViewAction.Unknown;
		}
		
		public fcTreeViewEventArgs(fcTreeNode node, TreeViewAction action)
		{
			this.node = node;
			this.action = action;
		}
		
		public fcTreeNode Node
		{
			get
			{
				return node;
			}
		}
		
		public TreeViewAction Action
		{
			get
			{
				return action;
			}
		}
	}
	
    public class fcTreeViewCancelEventArgs : fcTreeViewEventArgs
    {
		public bool Cancel;

		public fcTreeViewCancelEventArgs(fcTreeNode node, bool cancel, TreeViewAction action)
		: base(node, action)
		{
			Cancel = cancel;
		}
	}	
}

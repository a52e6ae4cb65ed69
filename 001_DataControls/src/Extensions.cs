using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace DataControls
{
	/// <summary>
	/// Extensions for tree lists.
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// Clear all the check boxes of the given tree.
		/// </summary>
		public static void ClearAllCheckboxes(this TreeList tree)
		{
			// An empty tree changes nothing. Each root clears its own subtree.
			foreach (TreeListNode node in tree.Nodes) { 
				ClearAllChildCheckboxes(node);
			}
		}

		private static void ClearAllChildCheckboxes(TreeListNode node) {

			node.Checked = false;

			foreach (TreeListNode childNode in node.Nodes)
			{
				// A child that has children of its own recurses, which also clears the child
				// itself. A leaf is cleared directly.
				if (childNode.Nodes.Count > 0)
				{
					ClearAllChildCheckboxes(childNode);
				}
				else
				{
					childNode.Checked = false;
				}
			}
		}
	}
}

namespace DataControls
{
    using System.Collections;
    using System.Windows.Forms;
	
    
    /// <summary>
    /// Carries no data; only the fact of the change is reported.
    /// </summary>
    public class fcSelectedTabChangedEventArgs
	{
		public fcSelectedTabChangedEventArgs()
		{
		}
	}
	
	/// <summary>
	/// itemSelection stays null until assigned, while insertPrecedingTaskIndices starts as an empty
	/// list.
	/// </summary>
	public class DragItemEventArgs
	{
		public ArrayList itemSelection;
		public ArrayList insertPrecedingTaskIndices = new ArrayList(); // tasks will be inserted in insertIndex position
		public int dropIndex;
		public fcTabPage dragFromTabPage = null;	// tab page where items were selected
		public fcTabPage dragToTabPage   = null;
		public TreeNode Node;		// the node being dragged
		public TreeNode OverNode;	// the node under the pointer
		public bool Allow = true;	// whether the node may be dropped there
	}
	
	/// <summary>
	/// draggedItems starts empty rather than null, and neverRunRestriction starts false.
	/// </summary>
	public class DragCompleteEventArgs
	{
		public string message;	
		public ArrayList draggedItems = new ArrayList();	// fcDraggedTask list
		public bool neverRunRestriction = false;
		public TreeNode DragNode;	// the node as dropped: the node itself, or its copy
		public TreeNode TargetNode;	// the node it was dropped on
		public TreeNode SourceNode;	// the node the drag started from
		public bool Copying;
		public bool Cancel;		// undoes the drop
	}
	
	
}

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
	}
	
	/// <summary>
	/// draggedItems starts empty rather than null, and neverRunRestriction starts false.
	/// </summary>
	public class DragCompleteEventArgs
	{
		public string message;	
		public ArrayList draggedItems = new ArrayList();	// fcDraggedTask list
		public bool neverRunRestriction = false;
	}
	
	
}

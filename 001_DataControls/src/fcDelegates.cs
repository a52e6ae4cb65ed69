/*
 * Delegate signatures for the controls' events. Each pairs a sender with a specific argument class
 * for tree node, tab selection, drag, data change or Gantt selection events.
 */
namespace DataControls
{
	using System;
	using System.Windows.Forms;
	
	[Serializable]
	public delegate void fcTreeViewEventHandler(object sender, fcTreeViewEventArgs e);
	[Serializable]
	public delegate void fcTreeViewCancelEventHandler(object sender, fcTreeViewCancelEventArgs e);

	public delegate void fcSelectedTabChangedEventHandler(object sender, fcSelectedTabChangedEventArgs e);

	public delegate void DragItemEventHandler(object sender, DragItemEventArgs e);
	public delegate void DragCompleteEventHandler(object sender, DragCompleteEventArgs e);

	public delegate void fcDataChanged(object sender, fcDataChangedArgs e);

	/// <summary>
	/// Its argument carries a cancel flag that a handler may set.
	/// </summary>
	public delegate void fcSelectionChanged(object sender, fcGanttSelectionChangedEventArgs e);
}

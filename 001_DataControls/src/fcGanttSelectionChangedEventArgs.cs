/*
 * Carries a Gantt node collection, an index into it, and a cancel flag.
 */
namespace DataControls
{
	using System.Windows.Forms;

	
	public class fcGanttSelectionChangedEventArgs
	{
		public	DataControls.fcGanttNodeCollection currentNodeCollection;
		public int nodeIndex;
		public bool  cancel=false;
	}
}

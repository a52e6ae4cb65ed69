/*
 * Holds Gantt dependencies in an ArrayList; its indexer casts each element back, giving null for
 * any other element type.
 */
using System.Collections;
namespace DataControls
{
	public class fcDependencyList : ArrayList
	{
		public fcDependencyList()
		{
		}
		public new fcGanttDependency this[int index]
		{
			get{return base[index] as fcGanttDependency;}
		}
	}
} //namespace DataControls

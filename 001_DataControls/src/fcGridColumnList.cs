/*
 * An ArrayList of columns for one grid. It attaches each added column to the grid and keeps
 * grid.totalWidth equal to the columns' widths, repainting after every change.
 */
namespace DataControls
{
	using System.Collections;

	//
	// fcGridColumnList : Collection of fcGridColumn columns
	//
	/// <summary>
	/// fcGridColumnList : Collection of fcGridColumn columns
	/// </summary>
	/// <exclude/>
	public class fcGridColumnList : ArrayList
	{
		private fcTreeGrid grid;
		internal fcGridColumnList(fcTreeGrid grid) : base()
		{
			this.grid = grid;
		}
		public void Add(fcGridColumn c)
		{
			c.grid = grid;
			base.Add(c);
			grid.totalWidth += c.Width;
			grid.Invalidate();
		}
		public override void AddRange(ICollection c)
		{
			// Goes through Add so each column is attached and counted.
			foreach(fcGridColumn col in c)
			{
				this.Add(col);
			}
		}
		public override void Remove(object obj)
		{
			base.Remove(obj);
			grid.totalWidth -= (obj as fcGridColumn).Width;
			grid.Invalidate();
		}
		public override void RemoveAt(int index)
		{
			// The width is read before removal, while the index still refers to that column.
			grid.totalWidth -= this[index].Width;
			base.RemoveAt(index);
			grid.Invalidate();
		}
		public new fcGridColumn this[int index]
		{
			get
			{
				// Elements that are not columns come back as null.
				return base[index] as fcGridColumn;
			}
		}
	}
}

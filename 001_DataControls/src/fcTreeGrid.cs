using System.Collections;
using System.Drawing;

namespace DataControls
{
	/// <summary>
	/// A tree with grid columns on its right: each node has a cell in each column, kept in cells
	/// (node to a table of column to cell). The tree takes the width the columns leave.
	/// </summary>
	public class fcTreeGrid : fcTreeView
	{
		internal Hashtable cells = new Hashtable();
		internal int totalWidth;
		private fcGridColumnList columns;
		private Pen columnLinePen = new Pen(SystemColors.ControlLight);

		public fcTreeGrid()
		{
			columns = new fcGridColumnList(this);
		}

		public fcGridColumnList Columns
		{
			get { return columns; }
		}

		/// <summary>
		/// The node's cell in the column, made on first use.
		/// </summary>
		public fcGridCell this[fcTreeNode node, fcGridColumn column]
		{
			get
			{
				Hashtable row = cells[node] as Hashtable;
				if (row == null)
					cells[node] = row = new Hashtable();
				fcGridCell cell = row[column] as fcGridCell;
				if (cell == null)
					row[column] = cell = new fcGridCell(node, column);
				return cell;
			}
		}

		protected internal override int OnPaintNode(fcTreeNode node, Graphics g, int x, int y, int w, int h)
		{
			int treeWidth = w - totalWidth;
			int left = treeWidth;
			foreach (fcGridColumn column in columns)
			{
				column.bounds = new Rectangle(left, 0, column.width, h);
				left += column.width;
			}
			// The node paints its row and its children; its cells are painted on its row after.
			int bottom = node.Paint(g, x, y, treeWidth, h);
			Hashtable row = cells[node] as Hashtable;
			left = treeWidth;
			foreach (fcGridColumn column in columns)
			{
				g.DrawLine(columnLinePen, left, y, left, y + h);
				fcGridCell cell = row == null ? null : row[column] as fcGridCell;
				if (cell != null && cell.Text != null)
				{
					Region clip = g.Clip;
					g.SetClip(new Rectangle(left, y, column.width, h), System.Drawing.Drawing2D.CombineMode.Intersect);
					cell.Paint(g, left, y);
					g.Clip = clip;
				}
				left += column.width;
			}
			return bottom;
		}
	}
}

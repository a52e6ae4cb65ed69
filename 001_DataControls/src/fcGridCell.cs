/*
 * A cell ties one tree node to one grid column. The grid keeps its cells in a nested Hashtable:
 * the outer key is the node, and the inner key is the column. Paint draws a tick icon when the
 * text is "true" or "false" in any case. Otherwise it draws the text, aligned inside the column
 * width and the node height with the column's font and brush. Setting Text repaints only this
 * cell's rectangle, and Remove takes the cell out of the grid's table.
 */
namespace DataControls
{
	using System;
	using System.Drawing;
	using System.Collections;

	//
	// fcGridCell : Represents a grid tree ( spreadsheet ) cell
	//
	/// <summary>
	/// fcGridCell : Represents a grid tree ( spreadsheet ) cell. Mainly used
	/// internally by fcTreeGrid.
	/// </summary>
	[System.ComponentModel.Browsable(true)]
	public class fcGridCell
	{
		private fcGridColumn column;
		private fcTreeNode node;
		private string text;
		private string tip;
		/// <summary>
		/// Only stores the two references; nothing here adds the cell to the grid's cell table.
		/// </summary>
		public fcGridCell(fcTreeNode node, fcGridColumn column)
		{
			this.node = node;
			this.column = column;
		}
		public virtual fcGridColumn Column
		{
			get
			{
				return column;
			}
		}
		public virtual void Invalidate()
		{
			// After Remove both references are null, so this returns without repainting.
			if(node != null && column != null)
			{
				Rectangle cb = column.bounds;
				Rectangle nb = node.bounds;
				// The column supplies the horizontal extent and the node the vertical one, e.g.
				// column Left 200, width 100 with node Top 40, Height 18 gives (200, 40, 100, 18).
				Rectangle bounds = new Rectangle(cb.Left, nb.Top, column.width, nb.Height);
				column.grid.Invalidate(bounds);
			}
		}
		public virtual fcTreeNode Node
		{
			get
			{
				return node;
			}
		}
		public virtual void Paint(Graphics g, float x, float y)
		{
			// Lower-casing lets "True" or "FALSE" also show the tick icons.
			switch(text.ToLower())
			{
				case "false":
					// The icon is loaded from a manifest resource scoped to this type's namespace
					// on every paint and disposed right after drawing.
					Icon falseIcon = new Icon(this.GetType(), "TreeGrid.Tick-off.ico");
					// Centres the icon in the cell, e.g. width 100 and icon width 16 puts it at x
					// + 42.
					g.DrawIcon( falseIcon, (int)( x + ( column.width - falseIcon.Width ) / 2 ), (int)( y + ( node.bounds.Height - falseIcon.Height ) / 2 ) );			
					falseIcon.Dispose();
					break;
				case "true":
					Icon trueIcon = new Icon(this.GetType(), "TreeGrid.Tick-on.ico");
					g.DrawIcon( trueIcon, (int)( x + ( column.width - trueIcon.Width ) / 2), (int)( y + ( node.bounds.Height - trueIcon.Height ) / 2 ) );			
					trueIcon.Dispose();
					break;
				default:
					SizeF size = g.MeasureString(text, column.Font);

					// Left alignments match no case and keep x; with width 100 and text 40 wide,
					// centre adds 30 and right adds 60.
					switch(column.TextAlign)
					{
						case ContentAlignment.TopCenter:
						case ContentAlignment.MiddleCenter:
						case ContentAlignment.BottomCenter:
							x += (column.width - size.Width) / 2;
							break;
						case ContentAlignment.TopRight:
						case ContentAlignment.MiddleRight:
						case ContentAlignment.BottomRight:
							x += column.width - size.Width;
							break;
					}

					// Top alignments keep y; with node height 18 and text height 14, middle adds 2
					// and bottom adds 4.
					switch (column.TextAlign)
					{
						case ContentAlignment.BottomLeft:
						case ContentAlignment.BottomCenter:
						case ContentAlignment.BottomRight:
							y += node.bounds.Height - size.Height;
							break;
						case ContentAlignment.MiddleLeft:
						case ContentAlignment.MiddleCenter:
						case ContentAlignment.MiddleRight:
							y += (node.bounds.Height - size.Height) / 2;
							break;
					}

					g.DrawString(Text, column.Font, column.ForeBrush, x, y);

					break;
			}
		}
		/// <summary>
		/// The node's inner table is dropped once its last column is removed, so the grid never
		/// holds empty inner tables. The grid repaints only if an entry was actually removed.
		/// </summary>
		public virtual void Remove()
		{
			fcTreeGrid grid = column.grid;
			Hashtable cells = grid.cells;
			if(cells.ContainsKey(node))
			{
				Hashtable columns = cells[node] as Hashtable;
				if(columns.ContainsKey(column))
				{
					columns.Remove(column);
					if(columns.Count == 0)
					{
						cells.Remove(node);
					}
					grid.Invalidate();
				}
			}
			column = null;
			node = null;
		}
		public virtual string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
				// Repaints just this cell's rectangle, not the whole grid.
				Invalidate();
			}
		}
		public virtual string Tip
		{
			get
			{
				return tip;
			}
			set
			{
				// Unlike Text, changing the tip requests no repaint.
				tip = value;
			}
		}
	}
}

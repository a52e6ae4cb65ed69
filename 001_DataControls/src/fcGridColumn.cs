/*
 * Holds the display settings of one grid column. The grid and its cells read the internal fields
 * directly, for example width, bounds and grid. Every setter asks the owning grid, once attached,
 * to repaint as a whole. Brushes are created lazily from the colours and are discarded when a
 * colour changes. Width also keeps the grid's running total width up to date.
 */
namespace DataControls
{
	using System.Drawing;
	using System.ComponentModel;

	//
	// fcGridColumn : Encapsulates column settings for the fcTreeGrid
	//
	/// <summary>
	/// fcGridColumn : Encapsulates column settings for the fcTreeGrid
	/// </summary>
	[DefaultProperty("Width")]
	public class fcGridColumn : Component
	{
		internal Brush backBrush;
		internal Color backColor;
		/// <summary>
		/// Read by fcGridCell.Invalidate for the column's left edge.
		/// </summary>
		internal Rectangle bounds;
		internal Font font;
		internal Brush foreBrush;
		internal Color foreColor = Color.Black;
		/// <summary>
		/// Set by fcGridColumnList.Add; while null, Invalidate does nothing and Width changes leave
		/// no total to update.
		/// </summary>
		internal fcTreeGrid grid;
		internal bool hidden;
		internal bool selected;
		internal string text;
		internal string tip;
		internal ContentAlignment textAlign = ContentAlignment.MiddleLeft;
		internal int width = 100;
		public fcGridColumn()
		{
		}
		public Color BackColor
		{
			get
			{
				return backColor;
			}
			set
			{
				backColor = value;
				// Dropping the cached brush makes the next BackBrush read build one in the new
				// colour. A brush assigned through BackBrush is also replaced this way.
				backBrush = null;
				Invalidate();
			}
		}
		[Browsable(false)]
		public Brush BackBrush
		{
			get
			{
				if(backBrush == null)
				{
					backBrush = new SolidBrush(BackColor);
				}
				return backBrush;
			}
			set
			{
				backBrush = value;
				Invalidate();
			}
		}
		[Browsable(false)]
		public Brush ForeBrush
		{
			get
			{
				if(foreBrush == null)
				{
					foreBrush = new SolidBrush(ForeColor);
				}
				return foreBrush;
			}
			set
			{
				foreBrush = value;
				Invalidate();
			}
		}
		public Color ForeColor
		{
			get
			{
				return foreColor;
			}
			set
			{
				foreColor = value;
				foreBrush = null;
				Invalidate();
			}
		}
		public Font Font
		{
			get
			{
				if(font == null && grid != null)
				{
					// The grid font is cached on first read, so a later change of the grid's font
					// does not reach this column.
					font = grid.Font;
				}
				return font;
			}
			set
			{
				font = value;
				Invalidate();
			}
		}
		public ContentAlignment TextAlign
		{
			get
			{
				return textAlign;
			}
			set
			{
				textAlign = value;
				Invalidate();
			}
		}
		/// <summary>
		/// Hidden, Selected, Text and Tip have no access modifier and so are private to this class.
		/// </summary>
		bool Hidden
		{
			get
			{
				return hidden;
			}
			set
			{
				hidden = value;
				Invalidate();
			}
		}
		void Invalidate()
		{
			if(grid != null)
			{
				grid.Invalidate();
			}
		}
		bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				selected = value;
				Invalidate();
			}
		}
		string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
				Invalidate();
			}
		}
		string Tip
		{
			get
			{
				return tip;
			}
			set
			{
				tip = value;
				Invalidate();
			}
		}
		public int Width
		{
			get
			{
				return width;
			}
			set
			{
				if(grid != null) 
				{
					// Must run before width is overwritten because it needs the old width, e.g.
					// total 300, width 100 set to 150 gives 350.
					grid.totalWidth = grid.totalWidth + value - width;
				}
				width = value;
				Invalidate();
			}
		}
	}
}

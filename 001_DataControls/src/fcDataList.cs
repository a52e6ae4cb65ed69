/*
 * Shows the rows of a DataView as a details ListView, one ListViewItem per row, with the
 * DataRowView kept in Tag. Setting DataView rebuilds the headers and rows. Columns come from the
 * formats given to DefineColumnFormat or, without them, from a shared table of defaults keyed by
 * column data type. The list sorts through its own Compare, with sort_col toggled by header
 * clicks, and BeginInit and EndInit turn the sorter off and on around bulk changes. Mouse moves
 * track the row and column under the pointer for the Hover properties.
 */
namespace DataControls
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Collections;
	using System.Data;
	using System.ComponentModel;

	public class fcDataList : ListView, IComparer, ISupportInitialize
	{
		private DataView				data;
		private ListViewItem			hoverItem;
		private int						hoverColumn = 0;
		/// <summary>
		/// Caches the cell last found under the pointer, so mouse moves inside it skip the search.
		/// </summary>
		private Rectangle				hoverArea;
		/// <summary>
		/// Formats set by DefineColumnFormat, keyed by lower-case column name. When this is set,
		/// only these columns are shown.
		/// </summary>
		private Hashtable				columnFormat;
		/// <summary>
		/// Defaults per column type, shared by all instances and sized from the font of the first
		/// one built.
		/// </summary>
		private static Hashtable		defaultFormat;
		/// <summary>
		/// One ColumnFormat per shown column, in the same order as Columns, with Source set to the
		/// data column.
		/// </summary>
		private ArrayList				columns;
		/// <summary>
		/// Encodes sort column and direction: n sorts column n ascending, and -n-1 sorts it
		/// descending.
		/// </summary>
		public int						sort_col;

		public class ColumnFormat
		{
			public string				Heading;
			public int					Width;
			public HorizontalAlignment	Alignment;
			public string				NumberFormat;
			public DataColumn			Source;

			public ColumnFormat(int width)
			{
				Width = width;
				Alignment = HorizontalAlignment.Left;
			}
			public ColumnFormat(int width, HorizontalAlignment align)
			{
				Width = width;
				Alignment = align;
			}
			public ColumnFormat(int width, string format)
			{
				Width = width;
				Alignment = HorizontalAlignment.Right;
				NumberFormat = format;
			}
			public ColumnFormat(string heading, int width, HorizontalAlignment align, string format)
			{
				Heading = heading;
				Width = width;
				Alignment = align;
				NumberFormat = format;
			}
		}
		//------------------------------------

		#region -- NEW

		//------------------------------------
		public fcDataList()
		{
			InitializeComponent();
			columns = new ArrayList();
			// Widths scale with the font height: with a height of 13, an int column gets 10*13/2 =
			// 65 pixels. A Guid gets width 0, and a string gets a base width that is multiplied
			// later by its length.
			if(defaultFormat == null)
			{
				defaultFormat = new Hashtable();
				defaultFormat[typeof(byte)] = new ColumnFormat(3*Font.Height/2, "0");
				defaultFormat[typeof(sbyte)] = new ColumnFormat(3*Font.Height/2, "0");
				defaultFormat[typeof(short)] = new ColumnFormat(6*Font.Height/2, "#,##0");
				defaultFormat[typeof(ushort)] = new ColumnFormat(6*Font.Height/2, "#,##0");
				defaultFormat[typeof(int)] = new ColumnFormat(10*Font.Height/2, "#,##0");
				defaultFormat[typeof(uint)] = new ColumnFormat(10*Font.Height/2, "#,##0");
				defaultFormat[typeof(long)] = new ColumnFormat(15*Font.Height/2, "#,##0");
				defaultFormat[typeof(ulong)] = new ColumnFormat(15*Font.Height/2, "#,##0");
				defaultFormat[typeof(string)] = new ColumnFormat(Font.Height/2);
				defaultFormat[typeof(Guid)] = new ColumnFormat(0);
				defaultFormat[typeof(double)] = new ColumnFormat(15*Font.Height/2, "#,##0.00");
				defaultFormat[typeof(float)] = new ColumnFormat(15*Font.Height/2, "#,##0.00");
				defaultFormat[typeof(bool)] = new ColumnFormat(3*Font.Height/2, HorizontalAlignment.Center);
				defaultFormat[typeof(DateTime)] = new ColumnFormat(10*Font.Height/2, "dd/MM/yyyy");
			}
			Sorting = SortOrder.Ascending;
			HideSelection = false;
			FullRowSelect = true;
			GridLines = true;
			View = View.Details;
			LabelWrap = false;
		}
		//------------------------------------
		public void BeginInit()
		{
			// Removing the sorter stops the list from re-sorting on each item added during a bulk
			// fill.
			ListViewItemSorter = null;
			BeginUpdate();
		}
		//------------------------------------
		public void ClearColumnFormats()
		{
			if(columnFormat != null)
				columnFormat = null;
		}
		//------------------------------------
		public int Compare(object x, object y)
		{
			int n = sort_col;
			int m = 1;
			if(n < 0)
			{
				// Decodes a descending sort: for example, -3 gives column 2 with the result
				// negated.
				n = -n-1;
				m = -1;
			}
			ColumnFormat c = columns[n] as ColumnFormat;
			ListViewItem a = x as ListViewItem;
			ListViewItem b = y as ListViewItem;
			DataRowView adr = a.Tag as DataRowView;
			DataRowView bdr = b.Tag as DataRowView;
			// Items without a DataRowView in Tag go after those with one in either direction,
			// because these returns skip m.
			if(adr == null)
			{
				if(bdr == null)
					return 0;
				return int.MaxValue;
			}
			if(bdr == null)
				return int.MinValue;
			object aval = adr[c.Source.Ordinal];
			object bval = bdr[c.Source.Ordinal];
			if(c.Source.DataType == typeof(DateTime))
			{
				// Empty dates count as the earliest date.
				DateTime dt1 = aval is DBNull ? DateTime.MinValue : (DateTime)aval;
				DateTime dt2 = bval is DBNull ? DateTime.MinValue : (DateTime)bval;
				return m * DateTime.Compare(dt1, dt2);
			}
			if(c.Source.DataType != typeof(string) && typeof(IComparable).IsAssignableFrom(c.Source.DataType))
			{
				// Numbers and other comparable values compare as values; empty ones sort first.
				int an = aval is DBNull ? 0 : 1, bn = bval is DBNull ? 0 : 1;
				// For example, DBNull against 5 gives 0 - 1 = -1 before m is applied.
				return m * (an == 0 || bn == 0 ? an - bn : Comparer.Default.Compare(aval, bval));
			}
			// Text compares as formatted.
			return m * String.Compare(a.SubItems[n].Text, b.SubItems[n].Text);
		}
		//------------------------------------
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataView DataView
		{
			set
			{
				data = value;
				// The list is emptied first, so a null view leaves it with no columns or rows.
				BeginInit();
				Clear();
				columns.Clear();
				EndInit();
				if(data == null)
					return;
				BeginInit();
				foreach(DataColumn dc in data.Table.Columns)
				{
					string name = dc.ColumnName.ToLower();
					// With formats defined, columns not named there are skipped.
					if(columnFormat != null && !columnFormat.ContainsKey(name))
						continue;
					ColumnFormat cf;
					if(columnFormat != null)
						cf = columnFormat[name] as ColumnFormat;
					else
					{
						// Types with no default, such as decimal, get no column.
						ColumnFormat df = defaultFormat[dc.DataType] as ColumnFormat;
						if(df == null)
							continue;
						cf = new ColumnFormat(dc.ColumnName, df.Width, df.Alignment, df.NumberFormat);
						// String widths are the base width times one plus half the max length.
						// With a base of 6 and MaxLength 20 that is 6*11 = 66, and an unlimited
						// length gives 60.
						if(dc.DataType == typeof(string))
						{
							if(dc.MaxLength > 0)
								cf.Width *= 1 + dc.MaxLength/2;
							else
								cf.Width *= 10;
						}
					}
					ColumnHeader ch = new ColumnHeader();
					ch.Width = cf.Width;
					ch.Text = cf.Heading;
					ch.TextAlign = cf.Alignment;
					// Source is set on the stored format object itself, so a format from
					// DefineColumnFormat points at the column of the last view bound.
					cf.Source = dc;
					Columns.Add(ch);
					columns.Add(cf);
				}
				foreach(DataRowView dr in data as IEnumerable)
				{
					ListViewItem lvi = new ListViewItem();
					bool first = true;
					foreach(ColumnFormat cf in columns)
					{
						DataColumn dc = cf.Source;
						object ov = dr[dc.Ordinal];
						string ss;
						// Empty cells show as blank. With a NumberFormat, the value goes through a
						// composite format string, so "#,##0" shows 1234567 as 1,234,567 under
						// comma grouping.
						if(ov is DBNull)
							ss = "";
						else if(cf.NumberFormat == null)
							ss = ov.ToString();
						else
							ss = String.Format("{0:"+cf.NumberFormat+"}", ov);
						// The first shown column fills the item text and the rest become subitems,
						// in the order of columns.
						if(first)
						{
							lvi.Text = ss;
							first = false;
						}
						else
							lvi.SubItems.Add(ss);
					}
					lvi.Tag = dr;
					Items.Add(lvi);
				}
				// Setting the sorter back makes the filled list sort again.
				EndInit();
			}
			get
			{
				return data;
			}
		}
		//------------------------------------
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataTable DataTable
		{
			set
			{
				DataView = new DataView(value);
			}
			get
			{
				return data.Table;
			}
		}
		//------------------------------------
		public void DefineColumnFormat(object column, string heading, string numberformat, int width, HorizontalAlignment align)
		{
			// The column may be an index into the bound table, a DataColumn or a name, and each
			// ends up as a lower-case name key. An index needs a view to be bound.
			if(column is int)
				column = data.Table.Columns[(int)column];
			if(column is DataColumn)
				column = (column as DataColumn).ColumnName;
			if(!(column is string))
				column = column.ToString();
			ColumnFormat cf = new ColumnFormat(heading, width, align, numberformat);
			if(columnFormat == null)
				columnFormat = new Hashtable();
			columnFormat[(column as string).ToLower()] = cf;
		}
		//------------------------------------
		public void EndInit()
		{
			ListViewItemSorter = this;
			EndUpdate();
		}
		//------------------------------------
		public ColumnFormat GetColumnFormat(int colindex)
		{
			if(colindex < 0 || colindex >= columns.Count)
				return null;
			return columns[colindex] as ColumnFormat;
		}
		//------------------------------------
		public ColumnHeader GetColumnHeader(int colindex)
		{
			if(colindex < 0 || colindex >= columns.Count)
				return null;
			return Columns[colindex];
		}
		//------------------------------------
		public DataColumn GetDataColumn(int colindex)
		{
			// Checks against the header count, which the DataView setter keeps equal to the format
			// list.
			if(colindex < 0 || colindex >= Columns.Count)
				return null;
			return (columns[colindex] as ColumnFormat).Source;
		}
		//------------------------------------
		public DataRowView GetDataRowView(int rowindex)
		{
			if(rowindex < 0 || rowindex >= Items.Count)
				return null;
			return Items[rowindex].Tag as DataRowView;
		}
		//------------------------------------
		public ColumnFormat HoverColumnFormat
		{
			get
			{
				return GetColumnFormat(hoverColumn);
			}
		}
		//------------------------------------
		public ColumnHeader HoverColumnHeader
		{
			get
			{
				return GetColumnHeader(hoverColumn);
			}
		}
		//------------------------------------
		public DataColumn HoverDataColumn
		{
			get
			{
				return GetDataColumn(hoverColumn);
			}
		}
		//------------------------------------
		public ListViewItem HoverItem
		{
			get
			{
				return hoverItem;
			}
		}
		//------------------------------------
		public DataRowView HoverRow
		{
			get
			{
				if(hoverItem == null)
					return null;
				return hoverItem.Tag as DataRowView;
			}
		}
		//------------------------------------
		#region -- designer code

		private void InitializeComponent()
		{
			this.Name = "DataList";
			this.Size = new System.Drawing.Size(368, 240);
			View = View.Details;
			FullRowSelect = true;
			GridLines = true;
		}

		#endregion -- designer code
		//------------------------------------
		#endregion -- NEW

		#region -- EVENTS
		//------------------------------------
		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			// Clicking the sorted column again flips it to descending. Since sort_col starts at 0,
			// the first click on column 0 sorts it descending.
			if(sort_col == e.Column)
				sort_col = -1 - e.Column;
			else
				sort_col = e.Column;
			Sort();
			// Selected rows are scrolled back into view after the sort.
			BeginInit();
			foreach(ListViewItem lvi in SelectedItems)
				lvi.EnsureVisible();
			EndInit();
			base.OnColumnClick (e);
		}
		//------------------------------------
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			// Nothing is recomputed while the pointer stays in the cached cell.
			if(hoverArea.Contains(e.X, e.Y))
				return;
			// The row is looked up at x = 5, so any point across a full-row item finds it.
			hoverItem = GetItemAt(5, e.Y);
			hoverColumn = 0;
			int left = 0;
			// With no items, a blank item is added and removed to measure a row's height, and the
			// area is moved to the top.
			if(Items.Count == 0)
			{
				BeginUpdate();
				Items.Add("");
				hoverArea = GetItemRect(0);
				hoverArea.Offset(0, -hoverArea.Top);
				left = hoverArea.Left;
				Items.Clear();
				EndUpdate();
			}
			else if(hoverItem != null)
				hoverArea = GetItemRect(hoverItem.Index);
			else
				hoverArea = new Rectangle(e.X, e.Y, 1, 1);
			// Walks the headers left to right, adding up widths. For example, widths 100 and 80
			// with X = 150 stop at column 1.
			foreach(ColumnHeader ch in Columns)
			{
				hoverArea = new Rectangle(left, hoverArea.Top, ch.Width, hoverArea.Height);
				if(hoverArea.Contains(e.X, e.Y))
					return;
				hoverColumn++;
				left += ch.Width;
			}
			// Past the last header the counter equals the header count, so it steps back to the
			// last column. With no headers it becomes -1, and the Hover properties return null.
			hoverColumn--;
		}
		//------------------------------------
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if(Columns.Count < 2)
				return;
			// The first column keeps its width and the others share the rest, less 20 pixels. A
			// 500-pixel client with a first column of 100 and four columns gives (500-20-100)/3 =
			// 126 each.
			int width = ClientSize.Width - 20 - Columns[0].Width;
			width /= Columns.Count - 1;
			for(int n=1; n<Columns.Count; n++)
				Columns[n].Width = width;
		}
		//------------------------------------
		#endregion -- EVENTS
	}
}

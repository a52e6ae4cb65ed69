/*
 * Builds an Excel XML Spreadsheet document in memory and renders it as text. A sheet creates rows
 * on first access, and a row creates cells on first access. Both are stored in Hashtables keyed by
 * their 1-based index, so only cells that were touched exist. Each class renders its own element
 * through ToString. A sheet walks its rows and a row walks its cells in ascending index order, so
 * the output order does not depend on the order in which cells were touched. Assigning a style to
 * a cell also registers that style in the workbook's Styles list.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Text;
namespace DataControls 
{
	public class ExcelCell
	{
		/// <summary>
		/// Set only through the Style property, so the workbook's style list stays in step with the
		/// styles that cells use.
		/// </summary>
		private ExcelStyle style;
		public string Value;
		internal ExcelRow row;
		/// <summary>
		/// A 1-based column number; rows accept columns 1 through 255.
		/// </summary>
		internal int index;

		public ExcelCell (ExcelRow parent, int index)
		{
			row = parent;
			this.index = index;
		}

		/// <summary>
		/// Builds an R1C1 reference from the row and column numbers, or an A1 reference with one or
		/// two letters. For column 27, (27-1)/26 = 1 gives 'A' and (27-1)%26 = 0 gives 'A', so row
		/// 4 yields "AA4". Column 26 takes the single-letter branch and yields "Z4". With
		/// includeSheetName, the sheet name and '!' come first.
		/// </summary>
		public string Name(bool R1C1style, bool includeSheetName)
		{
			string a = includeSheetName ? row.worksheet.Name + '!' : "";
			if (R1C1style)
				a += "R" + row.index.ToString() + "C" + index.ToString();
			else
                if (index > 26)
                    a += (Char)(64 + (index - 1) / 26) + "" + (Char)(65 + (index - 1) % 26) + row.index.ToString();
                else
                    a += (Char)(64 + index) + row.index.ToString();
			return a;
		}

		public override string ToString()
		{
            StringBuilder Str = new StringBuilder();
            // Renders one Cell element. ss:Index lets empty columns between cells be skipped, and
            // the value is always written as String data, escaped for XML.
            Str.AppendFormat("\t\t\t\t<Cell ss:Index=\"{0}\"", index);
			if (Style != null)
                Str.AppendFormat(" ss:StyleID=\"{0}\"", Style.ID);
			Str.Append(">");
			if (Value != null)
                Str.AppendFormat("<Data ss:Type=\"String\">{0}</Data>", System.Security.SecurityElement.Escape(Value));
			Str.Append("</Cell>\r\n");
			return Str.ToString();
		}

		internal ExcelWorkbook Workbook
		{ 
			get {return row.Workbook;} 
		}

		/// <summary>
		/// Setting the style adds it to the workbook's Styles list unless it is already there, so a
		/// style shared by many cells is listed once.
		/// </summary>
		public ExcelStyle Style
		{
			get { return style; }
			set 
			{ 
				ArrayList Styles = Workbook.Styles;
				if (!Styles.Contains(value)) Styles.Add(value);
				style = value;
			}
		}
	}

	public class ExcelColumn
	{
		/// <summary>
		/// The parent sheet is not stored; a column holds no settings.
		/// </summary>
		public ExcelColumn(ExcelSheet parent)
		{ }
	}


	public class ExcelNamedRange
	{
		public string Name;
		public bool Hidden;
		private ArrayList cells = new ArrayList();

		public ExcelNamedRange()
		{}

		public ArrayList Cells {get {return cells;}}

		/// <summary>
		/// Joins every cell as a sheet-qualified R1C1 reference, each preceded by a comma.
		/// Substring(1) then drops the first comma, so Cells must hold at least one cell. Two cells
		/// on sheet "Data" at R1C1 and R2C1 give RefersTo "=Data!R1C1,Data!R2C1".
		/// </summary>
		public override string ToString()
		{
			string Str = "<NamedRange ss:Name=\"" + System.Security.SecurityElement.Escape(Name) + "\" ss:RefersTo=\"=";
			string st = "";
			foreach (ExcelCell Cell in cells)
			{
				st += ',' + Cell.Name(true, true);
			}
			Str += System.Security.SecurityElement.Escape(st.Substring(1));
			Str += "\"";
			if (Hidden) Str += " ss:Hidden=\"1\"";
			Str += "/>";
			return Str;
		}
	}


	public class ExcelRow
	{
		internal ExcelSheet worksheet;
		internal int index;
		/// <summary>
		/// Cells keyed by their int column number.
		/// </summary>
		internal Hashtable cells = new Hashtable();


		public ExcelRow(ExcelSheet parent, int index)
		{
			worksheet = parent;
			this.index = index;
		}

		/// <summary>
		/// Turns one or two column letters, in either case, into a 1-based number: "C" gives 3, and
		/// "AB" gives 1*26+2 = 28. Any other length gives 0, which the indexers reject by returning
		/// null.
		/// </summary>
		internal static int colIndex(string column)
		{
                switch (column.Length)
                {
                    case 1: return (Char)column.ToUpper()[0] - 64;
                    case 2: return (column.ToUpper()[0] - 64) * 26 + column.ToUpper()[1] - 64;
                    default: return 0;
                }
        }


		public ExcelCell this[string column]
		{
			get { return this[colIndex(column)];}
		}

		/// <summary>
		/// Returns null outside 1 to 255. Otherwise it returns the cell, creating and storing it on
		/// first use, so merely reading a cell makes it appear in the output.
		/// </summary>
		public ExcelCell this[int col]
		{
			get 
			{ 
				if (col < 1 || col > 255) return null;
				ExcelCell xlc = cells[col] as ExcelCell;
				if (xlc == null)
				{
					xlc = new ExcelCell (this, col);
					cells.Add (col, xlc);
				}
				return xlc;
			}
		}

		internal ExcelWorkbook Workbook
		{ 
			get {return worksheet.workbook;} 
		}

		public override string ToString()
		{
            StringBuilder Str = new StringBuilder();
            Str.AppendFormat("\t\t\t<Row ss:Index=\"{0}\">\r\n", index);
            // Scans column numbers in order instead of enumerating the Hashtable, whose
            // enumeration order is not sorted.
            for (int col = 1; col < 256; col++)
			{
				if (cells.ContainsKey(col))
                    Str.Append(cells[col].ToString());
            }
            Str.Append("\t\t\t</Row>\r\n");
            return Str.ToString();
		}
	}

	public class ExcelSheet
	{
		public string Name;
		internal ExcelWorkbook workbook;
		/// <summary>
		/// Rows keyed by their 1-based row number, created on first access by Rows.
		/// </summary>
		Hashtable rows = new Hashtable ();
		Hashtable cols = new Hashtable ();
		ArrayList names = new ArrayList();

		internal ExcelSheet(ExcelWorkbook parent)
		{
			workbook = parent;
		}

		/// <summary>
		/// Returns null outside 1 to 65535. Otherwise it returns the row, creating and storing it
		/// on first access.
		/// </summary>
		public ExcelRow Rows(int row)
		{
			if (row < 1 || row > 65535) return null;
			ExcelRow xlr = rows[row] as ExcelRow;
			if (xlr == null)
			{
				xlr = new ExcelRow (this, row);
				rows.Add (row, xlr);
			}
			return xlr;
		}

		/// <summary>
		/// Column letters go through the same conversion the row indexer uses, so a name that is
		/// not one or two letters gives 0 and returns null.
		/// </summary>
		public ExcelColumn Columns(string column)
		{
			int i = ExcelRow.colIndex(column);
			if (i < 1 || i > 65535) return null;
			ExcelColumn xlc = cols[i] as ExcelColumn;
			if (xlc == null)
			{
				xlc = new ExcelColumn (this);
				cols.Add (i, xlc);
			}
			return xlc;
		}


		
		public ExcelColumn Columns(int col)
		{
			if (col < 1 || col > 65535) return null;
			ExcelColumn xlc = cols[col] as ExcelColumn;
			if (xlc == null)
			{
				xlc = new ExcelColumn (this);
				cols.Add (col, xlc);
			}
			return xlc;
		}

		public ExcelCell Cells(int row, int col)
		{
			ExcelRow xlr = Rows(row);
			if (xlr == null) return null;
			return xlr[col];
		}

		public ExcelCell Cells(string address)
		{
			return this[address];
		}

		/// <summary>
		/// Parses an A1-style address and resolves it through Rows and the row indexer. An
		/// out-of-range row or column gives null, and a valid address creates the cell if needed.
		/// </summary>
		public ExcelCell this[string address]
		{
			get
			{
				Point p = ParseAddress (address);
				ExcelRow xlr = Rows(p.Y);
				if (xlr == null) return null;
				return xlr[p.X];
			}
		}

		/// <summary>
		/// Collects digits into the row number and upper-case letters into the column, skipping
		/// every other character: "$B$12" gives X = 2, Y = 12. Lower-case letters are skipped as
		/// well, so "b12" gives column 0, which the row indexer turns into null.
		/// </summary>
		public Point ParseAddress(string address)
		{
			string colStr = "";
			int rowNo = 0;
			foreach (char c in address)
			{
				if (c >= '0' && c <= '9')
				{
					rowNo = rowNo * 10 + c - 48;
				}
				else if (c >= 'A' && c <= 'Z')
				{
					colStr += c;
				}
			}
			return new Point(ExcelRow.colIndex(colStr), rowNo);
		}

		public override string ToString()
		{
            StringBuilder Str = new StringBuilder();
            Str.Append("\t<Worksheet ss:Name=\"" + System.Security.SecurityElement.Escape(Name) + "\">\r\n");
			if (names.Count > 0)
			{
				Str.Append("<Names>\r\n");
				foreach (ExcelNamedRange range in names)
				{
					Str.Append(range.ToString());
				}
				Str.Append("</Names>\r\n");
			}
			// Remembers where the Table element must start, right after the Names block, because
			// its counts are known only after all rows are rendered.
			int Cursor = Str.Length;
			int cols = 0;
			int rows = 0;
			for (int row = 1; row < 65536; row++)
			{
				if (this.rows.ContainsKey(row))
				{
					rows = row;
					ExcelRow XlRow = this.rows[row] as ExcelRow;
					Str.Append(XlRow.ToString());
					// Tracks the highest used column across all rows. With cells only in rows 2
					// and 5, and none beyond column 3, the Table gets ExpandedColumnCount 3 and
					// ExpandedRowCount 5.
					for (int c = 1; c < 256; c++)
					{
						if (XlRow.cells.ContainsKey(c) && c > cols)
							cols = c;
					}
				}
			}

			Str.Insert(Cursor, String.Format("\t\t<Table ss:ExpandedColumnCount=\"{0}\" ss:ExpandedRowCount=\"{1}\" x:FullColumns=\"{2}\" x:FullRows=\"{3}\">\r\n", cols, rows, 1, 1));
			Str.Append("\t\t</Table>\r\n");
			Str.Append("\t</Worksheet>\r\n");
			return Str.ToString();

		}
	}

	public class ExcelSheetCollection : ArrayList
	{
		internal ExcelWorkbook container;

		internal ExcelSheetCollection (ExcelWorkbook parent)
		{
			container = parent;
		}

		/// <summary>
		/// Hidden from property browsing. The parameterless Add below builds and names a sheet,
		/// then adds it through this overload.
		/// </summary>
		[Browsable(false)]
		public override int Add(object value)
		{
			return base.Add(value);
		}

		/// <summary>
		/// Picks the first name in the series "Sheet1", "Sheet2", ... that no existing sheet uses,
		/// compared case-insensitively. With "Sheet1" and "sheet2" present, the new sheet becomes
		/// "Sheet3".
		/// </summary>
		public ExcelSheet Add ()
		{
			ExcelSheet s = new ExcelSheet(container);
			int i = 1;
			while (true)
			{
				s.Name = "Sheet" + i.ToString();
				bool found = false;
				foreach (ExcelSheet s2 in this)
				{
					if (s2.Name.ToLower() == s.Name.ToLower())
					{
						found = true;
					}
				}
				if (!found) break;
				i++;
			}
			Add ((object) s);
			return s;
		}
	}
	public class ExcelStyle 
	{
		/// <summary>
		/// Shared by all styles. It gives each new style a distinct name, "s1", "s2" and so on,
		/// which also serves as its ID.
		/// </summary>
		private static volatile int nextNo = 1;
		public string Name;
		public string ID ="";
		private ExcelAlignmentStyle alignment;
		public ExcelBorderStyle BorderLeft;
		public ExcelBorderStyle BorderRight;
		public ExcelBorderStyle BorderTop;
		public ExcelBorderStyle BorderBottom;
		public Color ForeColor = Color.Black;
		public Color BackColor = Color.White;
		public Font Font;
		
		public ExcelStyle()
		{
			Name = "s" + nextNo++;
			ID = Name;
		}
        /// <summary>
        /// Converts between a color and the style to be used in XML
        /// </summary>
		private string Hex(Color color)
		{
			// Takes the low 24 bits of the ARGB value as six hex digits, dropping alpha, and wraps
			// them in double quotes ready for an attribute. Color.Red, 0xFFFF0000, gives #FF0000
			// in quotes.
			int c = color.ToArgb();
			string Str = "0123456789ABCDEF";
			return "\"#" + Str[(c & 0xF00000) >> 20] + Str[(c & 0xF0000) >> 16] + Str[(c & 0xF000) >> 12] + Str[(c & 0xF00) >> 8] + Str[(c & 0xF0) >> 4] + Str[c&0xF] + "\"";
		}
		public override string ToString()
		{
            StringBuilder Str = new StringBuilder();
            Str.AppendFormat("\t\t<Style ss:ID=\"{0}\" ss:Name=\"{1}\">\r\n", ID, System.Security.SecurityElement.Escape(Name));
			// Only values that differ from the defaults are written. The Font element appears when
			// a font is set or the colour is not black, and Interior appears only when the
			// background is not white. The font size is rounded to a whole number.
			if (Font != null || ForeColor != Color.Black)
			{
				Str.Append("\t\t\t<Font");
                if (ForeColor != Color.Black)
                    Str.Append(" ss:Color=" + Hex(ForeColor));
                if (Font != null)
                {
                    Str.Append(" x:FontName=\"" + Font.Name + "\"");
                    if (Font.Bold) Str.Append(" ss:Bold=\"1\"");
                    if (Font.Italic) Str.Append(" ss:Italic=\"1\"");
                    if (Font.Underline) Str.Append(" ss:Underline=\"Single\"");
                    Str.Append(" x:Size=\"" + Font.Size.ToString("0") + "\"");
                }
                Str.Append("/>\r\n");
			}
			if (BackColor != Color.White)
                Str.Append("\t\t\t<Interior ss:Color=" + Hex(BackColor) + " ss:Pattern=\"Solid\"/>\r\n");
            // Tests the field rather than the property, because reading Alignment would create an
            // empty alignment and always emit it.
            if (alignment != null)
                Str.Append("\t\t\t" + Alignment.ToString() + "\r\n");
            // Border should go here
			if (BorderLeft !=null || BorderTop != null || BorderRight != null || BorderBottom != null)
			{
				Str.Append("\t\t\t<Borders>");
				if (BorderLeft != null)
                    Str.Append(BorderLeft.ToString("Left"));
				if (BorderTop != null)
                    Str.Append(BorderTop.ToString("Top"));
				if (BorderRight != null)
                    Str.Append(BorderRight.ToString("Right"));
				if (BorderBottom != null)
                    Str.Append(BorderBottom.ToString("Bottom"));
				Str.Append("</Borders>\r\n");
			}
			Str.Append("\t\t</Style>\r\n");
			return Str.ToString();
		}

		/// <summary>
		/// Created on first read, so merely reading Alignment makes the style write an Alignment
		/// element.
		/// </summary>
		public ExcelAlignmentStyle Alignment
		{
			get 
			{ 
				if (alignment == null) 
					alignment = new ExcelAlignmentStyle();
				return alignment;
			}
		}
	}

	public class ExcelBorderStyle
	{
		public string LineStyle = "Solid";
		public string Weight = "1";
		public string Color = "#99CCFF";

		public ExcelBorderStyle()
		{}

		/// <summary>
		/// Writes one Border element for the given side, using the values of the three fields.
		/// </summary>
		public string ToString(string position)
		{
			return string.Format("\r\n\t\t\t\t<Border ss:Position=\"{0}\" ss:LineStyle=\"{1}\" ss:Weight=\"{2}\" ss:Color=\"{3}\" />\r\n", position, LineStyle, Weight, Color);
		}
	}

	public class ExcelAlignmentStyle
	{
		public ExcelHorizontalAlignment Horizontal;
		public ExcelVerticalAlignment Vertical;
		public bool ShrinkToFit;
		public bool WrapText;

		public ExcelAlignmentStyle ()
		{}

		/// <summary>
		/// Attributes left at Automatic or false are omitted, so a default alignment renders as an
		/// Alignment element with no attributes.
		/// </summary>
		public override string ToString()
		{
			return string.Format("<Alignment {0}{1}{2}{3} />",
				Horizontal == ExcelHorizontalAlignment.Automatic ? "" : "ss:Horizontal=\"" + Horizontal.ToString() + "\" ",
				Vertical == ExcelVerticalAlignment.Automatic ? "" : "ss:Vertical=\"" + Vertical.ToString() + "\" ",
				ShrinkToFit ? "ss:ShrinkToFit=\"1\" " : "",
				WrapText ? "ss:WrapText=\"1\" " : "");
		}
	}
}

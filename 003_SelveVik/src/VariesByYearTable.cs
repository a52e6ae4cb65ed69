/*
 * A report table that turns each designed row's data cell into several side-by-side record
 * columns, and under each bound question adds one row per year range read from the
 * UnitTypesVariesByYear table. On the first BeforePrint call, OnPreviewBeforePrint captures the
 * data cells' styles and bindings and removes those cells. OnBeforePrint then lets only every
 * NumColumns-th call print and fills that block of records, creating cells on the first pass and
 * overwriting their text afterwards. Inserted year rows have their Controls indices kept in
 * positions, which persists across passes so later blocks reuse the same rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using DevExpress.XtraReports.UI;

namespace SelveVik
{
    [System.ComponentModel.ToolboxItem(true)]
    public class VariesByYearTable : XRTable
    {
        private XRTable _Header;
        private XRTable _Detail;
        private bool _HasTotal;

        /// <summary>
        /// One entry per designed row in Controls order: the data cell's first binding, or null.
        /// The bindingIndex in OnBeforePrint relies on this order.
        /// </summary>
        private List<XRBinding> bindings;
        /// <summary>
        /// Style and format of each row's removed data cell, parallel to bindings; every data cell
        /// added later copies one of these.
        /// </summary>
        private List<CellProps> cellProps;

        /// <summary>
        /// Style of the first row's first cell, applied to the year-range header cells of the
        /// inserted rows.
        /// </summary>
        private CellProps headerCellProps;

        private int OnBeforePrintCounter = -1; //How many times OnBeforePrint has been called
        private int OnBeforePrintNotCancelledCounter = -1; //How many times a print cell has really been printed

        /// <summary>
        /// Records per printed block; the 5 only holds until OnPreviewBeforePrint derives the real
        /// value from the data cell width.
        /// </summary>
        private int NumColumns = 5;

        /// <summary>
        /// Questions, by fqName, whose year rows have been built. Once a name is listed, later
        /// records reuse the rows recorded in positions instead of inserting new ones. A name is
        /// added again for every record, so it can appear many times.
        /// </summary>
        private List<string> questionsProcessed = new List<string>();

        public VariesByYearTable()
        {
            CanShrink = true;
        }

        #region Properties

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public XRTable Header
        {
            get
            {
                return _Header;
            }
            set
            {
                _Header = value;
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public XRTable Detail
        {
            get
            {
                return _Detail;
            }
            set
            {
                _Detail = value;
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public bool HasTotal
        {
            get
            {
                return _HasTotal;
            }
            set
            {
                _HasTotal = value;
            }
        }

        #endregion

        /// <summary>
        /// Runs once, before the first pass. It captures each row's data cell, saves its binding
        /// and style, and removes it, so the row keeps only its leading cells and the total; copies
        /// of the cell are added back per record later.
        /// </summary>
        private void OnPreviewBeforePrint()
        {
            cellProps = new List<CellProps>();
            bindings = new List<XRBinding>();

            int width = 100;
            bool setHeaderLayout = true;
            int cellCounter = 0;

            foreach (XRTableRow r in Controls)
            {
                XRTableCell cell = null;
                if (setHeaderLayout)
                {
                    // Only the first row's leading cell supplies the header style.
                    cell = r.Cells[0];
                    headerCellProps = new CellProps()
                    {
                        Width = cell.Width,
                        Height = cell.Height,
                        BorderColor = cell.BorderColor,
                        Borders = cell.Borders,
                        BorderWidth = cell.BorderWidth,
                        BackColor = cell.BackColor,
                        TextAligment = cell.TextAlignment,
                        Font = cell.Font
                    };
                    setHeaderLayout = false;
                }

                //Save the aspects of the cells to be printed repeatedly and remove them from the table
                if (HasTotal)
                {
                    // With HasTotal the last cell is the total, so the data cell is the one before
                    // it.
                    cell = r.Cells[r.Cells.Count - 2];
                }
                else
                {
                    cell = r.Cells[r.Cells.Count - 1];
                }

                if (cell.DataBindings.Count > 0)
                {
                    // Only the first binding is kept; the format string comes from the Text
                    // binding read below.
                    bindings.Add(cell.DataBindings[0]);
                }
                else
                {
                    bindings.Add(null);
                }

                CellProps cp = new CellProps();
                cp.Width = cell.Width;
                cp.Height = cell.Height;
                cp.BorderColor = cell.BorderColor;
                cp.Borders = cell.Borders;
                cp.BorderWidth = cell.BorderWidth;
                cp.BackColor = cell.BackColor;
                cp.TextAligment = cell.TextAlignment;
                cp.Font = cell.Font;

                // After the loop, width holds the last row's data cell width, which sets
                // NumColumns.
                width = cell.Width;

                XRBinding binding = cell.DataBindings["Text"];
                if (binding != null)
                {
                    cp.FormatString = binding.FormatString;
                }
                cellProps.Add(cp);

                // Because the cell is removed here, running this method a second time would strip
                // another cell from every row.
                r.Cells.Remove(cell);

                cellCounter++;
            }

            int reportWidth = 400;
            if (HasTotal)
                reportWidth = 300;

            // Integer division: a 100-wide data cell gives 400 / 100 = 4 columns, or 300 / 100 = 3
            // with a total. A width above the report width gives 0, and the modulo in
            // OnBeforePrint then divides by zero.
            NumColumns = reportWidth / width;
        }

        /// <summary>
        /// Recorded row positions of each question's year rows, kept per instance of this table.
        /// </summary>
        Dictionary<string, List<int>> positions = new Dictionary<string, List<int>>();
        protected override void OnBeforePrint(PrintEventArgs e)
        {
            // True only on the very first call, while the counter is still -1.
            bool firstTime = OnBeforePrintCounter == -1;
            if (firstTime)
            {
                //Run the once-only actions
                OnPreviewBeforePrint();
            }

            OnBeforePrintCounter++;

            // With 4 columns, calls 0, 4 and 8 print while calls 1–3 and 5–7 are cancelled; each
            // printing call fills records counter through counter + 3 itself.
            if (OnBeforePrintCounter % NumColumns > 0)
            {
                //Cancel the print event if the BeforePrint event has been called 
                //less than the number of columns per page
                e.Cancel = true;
                return;
            }
            else
            {
                // Counts printed blocks from 0, so column below maps each record j into the range
                // 0 to NumColumns - 1.
                OnBeforePrintNotCancelledCounter++;

                // Table holding one answer per record, question and year range.
                string dataSource = "UnitTypesVariesByYear";
                string dataMember = Report.DataMember;

                DataSet myDataSet = Report.DataSource as DataSet;

                // Without a DataSet source or a data member nothing is filled, but the column
                // widths are still reset below.
                if ((myDataSet != null) && !string.IsNullOrEmpty(dataMember))
                {
                    int bindingIndex = 0;
                    // An index loop is used because rows are inserted into Controls during the
                    // loop and i is moved past them.
                    for (int i = 0; i < Controls.Count; i++)
                    {
                        XRTableRow r = Controls[i] as XRTableRow;
                        r.KeepTogether = true;

                        // bindingIndex advances once per designed row. The inserted year rows are
                        // skipped through i, which keeps it aligned with bindings and cellProps.
                        XRBinding binding = bindings[bindingIndex];
                        CellProps cellProp = cellProps[bindingIndex];

                        if (binding != null)
                        {
                            // Strips the report's data member prefix, e.g. "Tenure.Q1" becomes
                            // "Q1" when dataMember is "Tenure". The result keys positions and the
                            // answer filter.
                            string fqName = binding.DataMember.Replace(string.Format("{0}.", dataMember), string.Empty);

                            if (!positions.ContainsKey(fqName))
                                positions.Add(fqName, new List<int>());

                            // Example: with counter 8, block 2 and 4 columns, j runs from 8 to 11
                            // and column from 0 to 3.
                            for (int j = OnBeforePrintCounter; j < OnBeforePrintCounter + NumColumns; j++)
                            {
                                // The record's place in this block; its data cell follows the
                                // header cell, at column + 1.
                                int column = j - (NumColumns * OnBeforePrintNotCancelledCounter);
                                // Records past the end of the table have no answers; only later
                                // passes blank their cells.
                                if (myDataSet.Tables[dataMember].Rows.Count > j)
                                {
                                    DataRow myRow = myDataSet.Tables[dataMember].Rows[j];
                                    string formatString = cellProp.FormatString;
                                    if (string.IsNullOrEmpty(formatString))
                                        formatString = "{0}";

                                    // Answers for this record and question, sorted by aaToYear so
                                    // the year ranges are built in ascending order.
                                    DataRow[] rows = myDataSet.Tables[dataSource].Select(string.Format("aaAppraisalTenureID = '{0}' AND aqFqName = '{1}'", myRow["ID"], fqName), "aaToYear ASC");

                                    // Each range runs from the previous toYear + 1 up to the
                                    // current one, starting at 1: toYear values 5 and 10 give "1
                                    // to 5" and "6 to 10".
                                    int fromYear = 1;
                                    XRTableRow row = r;
                                    // Counts the answers handled, pairing the nth answer with the
                                    // question's nth recorded year row.
                                    int rowCounter = 0;

                                    #region Create the left margin
                                    foreach (DataRow item in rows)
                                    {
                                        // A year beyond the rows recorded so far gets a row below
                                        // the question's last one.
                                        if (!questionsProcessed.Contains(fqName) || rowCounter >= positions[fqName].Count)
                                        {
                                            // Advancing i skips the inserted row so the outer loop
                                            // does not treat it as a bound row. Rows recorded
                                            // further down move one place.
                                            i++;
                                            foreach (List<int> recorded in positions.Values)
                                                for (int p = 0; p < recorded.Count; p++)
                                                    if (recorded[p] >= i)
                                                        recorded[p]++;
                                            // Inserts directly beneath the previous year row (the
                                            // question row r for the first one), so the ranges
                                            // stack in order.
                                            row = InsertRowBelow(row);
                                            // i now holds the new row's index in Controls.
                                            positions[fqName].Add(i);

                                            // int.Parse throws if aaToYear does not hold an
                                            // integer.
                                            int toYear = int.Parse(item["aaToYear"].ToString());
                                            string header = string.Format("{0} to {1}", fromYear, toYear);
                                            fromYear = toYear + 1;

                                            XRTableCell cell = row.Cells[0];
                                            // Only an empty leading cell gets the header style and
                                            // range text; a leading cell that already has text
                                            // keeps it.
                                            if (string.IsNullOrEmpty(cell.Text))
                                            {
                                                //Save borders and header text
                                                cell.BorderWidth = headerCellProps.BorderWidth;
                                                cell.Borders = headerCellProps.Borders;
                                                cell.BorderColor = headerCellProps.BorderColor;
                                                cell.BackColor = headerCellProps.BackColor;
                                                cell.TextAlignment = headerCellProps.TextAligment;
                                                cell.Font = headerCellProps.Font;
                                                cell.Text = header;
                                            }

                                            //Remove all the blank cells
                                            for (int r2 = row.Cells.Count - 1; r2 >= 1; r2--)
                                            {
                                                // Leaves only the header cell, so data cells are
                                                // added from index 1 on.
                                                row.Cells.RemoveAt(r2);
                                            }
                                        }
                                        else
                                        {
                                            // Rows recorded earlier are reused: i jumps to this
                                            // year's row, and the outer loop continues from there.
                                            i = positions[fqName][rowCounter];
                                            row = Controls[i] as XRTableRow;
                                        }

                                        // Records of this block without an answer for this year
                                        // keep blank cells, so each record stays in its column.
                                        padCells(row, (firstTime ? column : NumColumns) + 1, cellProp);
                                        // Answers that are not numeric are shown unformatted; see
                                        // FormatValue.
                                        string value = FormatValue(item["aaAnswer"].ToString(), formatString);

                                        if (firstTime)
                                        {
                                            // The table grows by one data width per record after
                                            // the first. It is counted only on the first designed
                                            // row, so each record widens it once.
                                            if ((j != 0) && (bindingIndex == 0))
                                                this.Width += cellProp.Width;

                                            XRTableCell cell = new XRTableCell()
                                            {
                                                Width = cellProp.Width,
                                                Height = cellProp.Height,
                                                BorderWidth = cellProp.BorderWidth,
                                                Borders = cellProp.Borders,
                                                BorderColor = cellProp.BorderColor,
                                                BackColor = cellProp.BackColor,
                                                TextAlignment = cellProp.TextAligment,
                                                Text = value,
                                                Font = cellProp.Font
                                            };

                                            // On the question row, new data cells are inserted
                                            // before the total cell so the total stays rightmost.
                                            if (HasTotal && row == r)
                                            {
                                                XRTableCell cellTotal = r.Cells[r.Cells.Count - 1];
                                                row.Cells.Remove(cellTotal);
                                                row.Cells.Add(cell);
                                                row.Cells.Add(cellTotal);
                                            }
                                            else
                                            {
                                                row.Cells.Add(cell);
                                            }
                                        }
                                        else
                                        {
                                            // Later passes only overwrite text in cells built on
                                            // the first pass. Column 0 sits at index 1 because
                                            // index 0 is the header cell.
                                            row.Cells[column + 1].Text = value;
                                        }

                                        rowCounter++;
                                    }
                                    // Year rows this record has no answer for get a blank cell.
                                    for (int p = rowCounter; p < positions[fqName].Count; p++)
                                    {
                                        // Reached when this record has fewer answers than earlier
                                        // records produced year rows; on the first pass, padding
                                        // to column + 2 places a blank cell at column + 1.
                                        XRTableRow blank = Controls[positions[fqName][p]] as XRTableRow;
                                        if (firstTime)
                                            padCells(blank, column + 2, cellProp);
                                        else
                                            blank.Cells[column + 1].Text = string.Empty;
                                    }
                                    // Marks the question as built so that later records reuse its
                                    // year rows.
                                    questionsProcessed.Add(fqName);
                                    #endregion
                                }
                                else if (!firstTime)
                                {
                                    //Blank the ones that don't have data
                                    foreach (int p in positions[fqName])
                                        (Controls[p] as XRTableRow).Cells[column + 1].Text = string.Empty;
                                }
                            }
                            // The outer loop goes on below the question's last year row.
                            if (positions[fqName].Count > 0)
                                i = positions[fqName][positions[fqName].Count - 1];
                        }
                        // Incremented for every designed row, bound or not, matching the order in
                        // which bindings was filled.
                        bindingIndex++;
                    }
                }
            }

            //Make the header and detail columns all the same width
            int colCounter = 0;
            {
                // Every data column takes the first row's data width and every leading cell takes
                // the header width. This happens on each printing call, whether or not data was
                // filled.
                int width = cellProps[0].Width;
                foreach (XRTableRow row in Controls)
                {
                    row.Cells[0].Width = headerCellProps.Width;
                    for (int c = 1; c < row.Cells.Count; c++)
                    {
                        row.Cells[c].Width = width;
                    }
                    colCounter++;
                }
            }
        }

        /// <summary>
        /// Parses with the current culture and formats numbers with format, e.g. "12.5" with
        /// "{0:N2}" gives "12.50" in an English culture. Text that does not parse, such as an empty
        /// string, is returned unchanged.
        /// </summary>
        private string FormatValue(string value, string format)
        {
            double d;
            if (double.TryParse(value, out d))
            {
                return string.Format(format, d);
            }
            return value;
        }

        /// <summary>
        /// Adds blank cells in the data cells' style until the row holds count cells.
        /// </summary>
        private static void padCells(XRTableRow row, int count, CellProps cellProp)
        {
            // Added cells copy the data style but not its font, alignment or text.
            while (row.Cells.Count < count)
                row.Cells.Add(new XRTableCell() { Width = cellProp.Width, Height = cellProp.Height, BorderWidth = cellProp.BorderWidth, Borders = cellProp.Borders, BorderColor = cellProp.BorderColor, BackColor = cellProp.BackColor });
        }
    }
}

/*
 * A report table that prints several records side by side. Each designed row keeps its leading
 * cell and total, while its data cell is repeated once per record to show that record's bound
 * column. On the first BeforePrint call, OnPreviewBeforePrint captures and removes the data cells.
 * OnBeforePrint then cancels all but every NumColumns-th call, and each printing call fills the
 * block of records starting at the call counter: it creates cells the first time and rewrites
 * their text afterwards.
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
    public class VerticalTable : XRTable
    {
        private XRTable _Header;
        private XRTable _Detail;
        private bool _HasTotal;

        /// <summary>
        /// Data cell binding per designed row, in Controls order, or null when the cell is unbound.
        /// </summary>
        private List<XRBinding> bindings;
        /// <summary>
        /// Style and format per designed row, parallel to bindings.
        /// </summary>
        private List<CellProps> cellProps;

        /// <summary>
        /// Only the header cell width is captured; it is used to reset the leading cell widths.
        /// </summary>
        private CellProps headerCellProps;

        private int OnBeforePrintCounter = -1; //How many times OnBeforePrint has been called
        private int OnBeforePrintNotCancelledCounter = -1; //How many times a print cell has really been printed

        /// <summary>
        /// Replaced on the first call by the value derived from the data cell width.
        /// </summary>
        private int NumColumns = 5;

        public VerticalTable()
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
        /// First-call setup: each row's data cell (the last cell, or the second last with HasTotal)
        /// has its binding and style saved and is then removed. Running this again would remove
        /// another cell from every row.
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
                if (setHeaderLayout)
                {
                    headerCellProps = new CellProps()
                    {
                        Width = r.Cells[0].Width
                    };
                    setHeaderLayout = false;
                }

                //Save the aspects of the cells to be printed repeatedly and remove them from the table
                XRTableCell cell = null;
                if (HasTotal)
                {
                    cell = r.Cells[r.Cells.Count - 2];
                }
                else
                {
                    cell = r.Cells[r.Cells.Count - 1];
                }

                if (cell.DataBindings.Count > 0)
                {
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

                // The last row's data cell width decides NumColumns.
                width = cell.Width;

                XRBinding binding = cell.DataBindings["Text"];
                if (binding != null)
                {
                    cp.FormatString = binding.FormatString;
                }
                cellProps.Add(cp);

                r.Cells.Remove(cell);

                cellCounter++;
            }

            int reportWidth = 400;
            if (HasTotal)
                reportWidth = 300;

            // Integer division: a width of 80 gives 400 / 80 = 5 columns, or 300 / 80 = 3 with a
            // total. A width above the report width gives 0, and the modulo below then divides by
            // zero.
            NumColumns = reportWidth / width;
        }

        protected override void OnBeforePrint(PrintEventArgs e)
        {
            // The start value of -1 marks the first call.
            bool firstTime = OnBeforePrintCounter == -1;
            if (firstTime)
            {
                //Run the once-only actions
                OnPreviewBeforePrint();
            }

            OnBeforePrintCounter++;

            // With 5 columns, only calls 0, 5, 10 and so on print; the others are cancelled, since
            // each printing call already fills five records.
            if (OnBeforePrintCounter % NumColumns > 0)
            {
                //Cancel the print event if the BeforePrint event has been called 
                //less than the number of columns per page
                e.Cancel = true;
                return;
            }
            else
            {
                // Block index: subtracting NumColumns times this value from j gives the record's
                // column within the block.
                OnBeforePrintNotCancelledCounter++;

                string dataMember = Report.DataMember;

                DataSet myDataSet = Report.DataSource as DataSet;

                // With no DataSet or data member no cells are filled, though the widths are still
                // reset below.
                if ((myDataSet != null) && !string.IsNullOrEmpty(dataMember))
                {
                    int bindingIndex = 0;
                    foreach (XRTableRow r in Controls)
                    {
                        r.KeepTogether = true;

                        XRBinding binding = bindings[bindingIndex];
                        CellProps cellProp = cellProps[bindingIndex];

                        int columnIndex = -1;
                        if (binding != null)
                        {
                            // Column ordinal of the bound field after stripping the data member
                            // prefix. IndexOf returns -1 when the table has no such column, and
                            // the cells then stay empty.
                            columnIndex = myDataSet.Tables[dataMember].Columns.IndexOf(
                                binding.DataMember.Replace(string.Format("{0}.", dataMember), string.Empty));
                        }

                        // Example: with counter 10, block 2 and 5 columns, j runs from 10 to 14
                        // and writes to cells 1 to 5.
                        for (int j = OnBeforePrintCounter; j < OnBeforePrintCounter + NumColumns; j++)
                        {
                            string value = string.Empty;

                            if (myDataSet.Tables[dataMember].Rows.Count > j)
                            {
                                DataRow myDataRow = myDataSet.Tables[dataMember].Rows[j];
                                string defaultFormat = cellProp.FormatString;
                                if (string.IsNullOrEmpty(defaultFormat))
                                    defaultFormat = "{0}";

                                if (columnIndex > -1)
                                {
                                    // A DBNull value is not null, so it passes on as its string
                                    // form, an empty string.
                                    object obj = myDataRow[columnIndex];
                                    if (obj != null)
                                    {
                                        value = FormatValue(obj.ToString(), defaultFormat);
                                    }
                                }

                                if (firstTime)
                                {
                                    // Widens the table once per record after the first, counting
                                    // only on the first designed row.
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

                                    // With HasTotal the total cell is moved after each added cell
                                    // so that it stays rightmost.
                                    if (HasTotal)
                                    {
                                        XRTableCell cellTotal = r.Cells[r.Cells.Count - 1];
                                        r.Cells.Remove(cellTotal);
                                        r.Cells.Add(cell);
                                        r.Cells.Add(cellTotal);
                                    }
                                    else
                                    {
                                        r.Cells.Add(cell);
                                    }
                                }
                                else
                                {
                                    // Rewrites the cell created for the same column on the first
                                    // pass; index 0 is the leading cell.
                                    r.Cells[j - (NumColumns * OnBeforePrintNotCancelledCounter) + 1].Text = value;
                                }
                            }
                            else
                            {
                                //Blank the ones that don't have data
                                if (!firstTime)
                                    r.Cells[j - (NumColumns * OnBeforePrintNotCancelledCounter) + 1].Text = value; ;
                            }
                        }
                        // One step per designed row, which keeps it aligned with bindings and
                        // cellProps.
                        bindingIndex++;
                    }
                }
            }

            //Make the header and detail columns all the same width
            int colCounter = 0;
            {
                // Data columns take the first row's data width, and leading cells take the header
                // width.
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
        /// Text that parses as a double is reformatted with format, e.g. "3" with "{0:0.00}" gives
        /// "3.00" in a culture using a decimal point. Anything else is returned unchanged.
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
    }
}

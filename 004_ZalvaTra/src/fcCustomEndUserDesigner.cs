/*
 * Runs a WinForms end-user report designer built on the DevExpress design form. The constructor
 * first reduces the report's data source to a DataTable and builds a static column-name map from
 * it. It then opens the report and wires panel events, and when the report's designer loads it
 * swaps in MyFieldDragHandler as the field-list drop handler. That handler drops one field as a
 * label (or rich text for byte[] columns) and several fields as a bordered one-row table with
 * cells in column-ordinal order. The column map and the suppressTableRow flag are static state
 * shared between the drop code and the form's ComponentAdded handler. The form also routes report
 * commands to delegates registered per command, and handles F2/F3/F4 focus keys and system-key
 * table-cell selection.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Drawing;
using System.Collections;
using System.Drawing.Design;
using DevExpress.XtraReports.UserDesigner;
using DevExpress.XtraReports.Design;
using DevExpress.XtraReports.UI;
using System.ComponentModel.Design;
using SelveVik;
using DataControls;
using DevExpress.Data.Browsing;
using DevExpress.XtraPrinting;

namespace ZalvaTra
{
    /// <summary>
    /// Besides being the designer window, the form implements ICommandHandler itself, answering for
    /// any ReportCommand that has an entry in _commandHandlers.
    /// </summary>
    public class fcCustomEndUserDesigner : XRDesignFormEx,ICommandHandler
    {
        /// <summary>
        /// Handles only ReportCommand.CloseFile, by closing the form it was built with (or that
        /// form's ParentForm when it has one).
        /// </summary>
        public class ExitCommandHandler : ICommandHandler
        {
            Form context;

            public ExitCommandHandler(Form context)
            {
                this.context = context;
            }

            #region ICommandHandler Members

            public void HandleCommand(ReportCommand command, object[] args, ref bool handled)
            {
                // Set before closing so the design panel treats CloseFile as already processed.
                handled = true;

                // This will also close child forms!
                if (context.ParentForm != null)
                    context.ParentForm.Close();
                else
                    context.Close();
            }

            public bool CanHandleCommand(ReportCommand command)
            {
                return command == ReportCommand.CloseFile;
            }

            #endregion
        }

        #region Data Field Drag Drop

        /// <summary>
        /// Padding in report units added on the left or right of every dropped field control; used
        /// by leftPadding and rightPadding below.
        /// </summary>
        private static int borderPadding = 5;
        private DevExpress.XtraReports.UserDesigner.PropertyGridDockPanel props;
        private DevExpress.XtraReports.UserDesigner.FieldListDockPanel fields;

        /// <summary>
        /// Control type created for a single dropped field; the setter asserts through
        /// fcTracing.Assert that the value is XRLabel or a subclass of it, because
        /// CreateSingleFieldControl casts the new instance to XRControl and binds Text or Rtf.
        /// </summary>
        private static Type _singleFieldDropType = typeof(DevExpress.XtraReports.UI.XRLabel);
        public static Type SingleFieldDropType
        {
            get { return _singleFieldDropType; }
            set
            {
                fcTracing.Assert(value == typeof(XRLabel) || value.IsSubclassOf(typeof(XRLabel)));
                _singleFieldDropType = value;
            }
        }

        /// <summary>
        /// Cell type created for each field of a multi-field drop; the setter asserts it is
        /// XRTableCell or a subclass, since CreateMultiFieldControl casts the instance to
        /// XRTableCell.
        /// </summary>
        private static Type _multipleFieldDropType = typeof(DevExpress.XtraReports.UI.XRTableCell);
        public static Type MultipleFieldDropType
        {
            get { return _multipleFieldDropType; }
            set
            {
                fcTracing.Assert(value == typeof(XRTableCell) || value.IsSubclassOf(typeof(XRTableCell)));
                _multipleFieldDropType = value;
            }
        }

        /// <summary>
        /// Type used instead of the single-field type when the dropped column holds byte[] data; it
        /// must be XRRichText or a subclass.
        /// </summary>
        private static Type _richTextDropType = typeof(DevExpress.XtraReports.UI.XRRichText);
        public static Type RichTextFieldDropType
        {
            get { return _richTextDropType; }
            set
            {
                fcTracing.Assert(value == typeof(XRRichText) || value.IsSubclassOf(typeof(XRRichText)));
                _richTextDropType = value;
            }
        }

        #endregion

        /// <summary>
        /// Composite format strings applied to bindings of date and numeric columns: "{0:d}" is the
        /// current culture's short date, "{0:N0}" a grouped number with no decimals, so 1234.5
        /// shows as "1,235" under an en-US culture.
        /// </summary>
        public static string currentCultureDateFormat = "{0:d}";
        public static string currentCultureNumberFormat = "{0:N0}";
        /// <summary>
        /// Left padding goes with left-aligned text and dates, right padding with right-aligned
        /// numbers, each using borderPadding on one side only.
        /// </summary>
        public static PaddingInfo leftPadding = new PaddingInfo(borderPadding, 0, 0, 0);
        public static PaddingInfo rightPadding = new PaddingInfo(0, borderPadding, 0, 0);

        /// <summary>
        /// Static flag that is true only while DropMultipleFields adds its new XRTable;
        /// designer_ComponentAdded reads it to drop the row the designer creates automatically for
        /// a new table.
        /// </summary>
        private static bool suppressTableRow = false;

        #region Field List Drag Drop

        /// <summary>
        /// Orders DataColumn objects by their Ordinal in the table; anything that is not a
        /// DataColumn compares as equal. Example: ordinals 3 and 1 give 2, so the first column
        /// sorts after the second.
        /// </summary>
        public class ColumnSorter : IComparer
        {
            #region IComparer Members
            public int Compare(object x, object y)
            {
                DataColumn colX = x as DataColumn;
                DataColumn colY = y as DataColumn;
                if (colX == null || colY == null)
                    return 0;
                else
                    return colX.Ordinal - colY.Ordinal;
            }
            #endregion
        }

        /// <summary>
        /// Replacement field-list drag handler, returned by MyFieldListDragDropService, that turns
        /// dropped data fields into formatted, bound report controls inside a designer transaction.
        /// </summary>
        public class MyFieldDragHandler : FieldDragHandler
        {
            private IDesignerHost _host = null;
            private XtraReport _report = null;
            public MyFieldDragHandler(IDesignerHost host, XtraReport report)
                : base(host)
            {
                _host = host;
                _report = report;
            }

            #region DragDrop handling

            /// <summary>
            /// Kind of band a drop lands on, worked out by GetTargetBandType and passed on to the
            /// control-creation and formatting helpers.
            /// </summary>
            private enum TargetBand
            {
                PageHeader, ReportHeader, GroupHeader, Detail, GroupFooter, ReportFooter, PageFooter
            }

            /// <summary>
            /// dropTarget - Parent of bands 
            /// </summary>
            public override void HandleDragDrop(object sender, DragEventArgs e)
            {
                // Drags that do not carry this handler's DragType format are ignored entirely.
                if (!e.Data.GetDataPresent(DragType))
                    return;

                // Any bit in KeyState (mouse buttons or Shift/Ctrl/Alt) makes this a standard
                // drop, which creates plain XRLabel/XRTableCell instead of the configurable drop
                // types.
                bool bStandardDrop = ((e.KeyState) > 0);

                Point screenPoint = new Point(e.X, e.Y);
                // Hit-tests the report surface; a point over no control ends the drop without
                // doing anything.
                XRControl dropTarget = bandViewSvc.GetControlByScreenPoint(screenPoint);
                if (dropTarget == null)
                    return;

                DataInfo[] droppedData = (DataInfo[])e.Data.GetData(typeof(DataInfo[]));
                e.Effect = DragDropEffects.None;

                // The client point is taken relative to the control under the cursor, before
                // dropTarget is walked up to its band below.
                Point controlClientPoint = bandViewSvc.PointToClient(screenPoint, dropTarget);

                // Climbs from the hit control to the band that contains it.
                while (dropTarget != null && !(dropTarget is Band))
                    dropTarget = dropTarget.Parent;

                // Every Band passes IsControlContainer, so this loop leaves a found band
                // unchanged; dropTarget ends as the enclosing band or null.
                while (dropTarget != null && !IsControlContainer(dropTarget))
                    dropTarget = dropTarget.Parent;

                // With no enclosing band the base class handles the drop its own way.
                if (dropTarget == null)
                {
                    // standard implementation
                    base.HandleDragDrop(sender, e);
                    return;
                }

                TargetBand targetBand = GetTargetBandType(dropTarget);

                // One field becomes a single control at the drop point; two or more become a table
                // row.
                if (droppedData.Length == 1)
                {
                    DropSingleField(droppedData[0], controlClientPoint, targetBand, bStandardDrop);
                }
                else
                {
                    DropMultipleFields(dropTarget, droppedData, controlClientPoint, targetBand, bStandardDrop);
                }
            }

            private void DropSingleField(DataInfo data, Point controlClentPoint, TargetBand targetBand, bool bStandardDrop)
            {
                // All changes of the drop run in one designer transaction so they undo as one
                // step; any exception cancels it and is not rethrown.
                DesignerTransaction tran = host.CreateTransaction("DropField");

                try
                {
                    XRControl control = CreateSingleFieldControl(targetBand, data, bStandardDrop);

                    // The new control's position is the client point computed in HandleDragDrop.
                    control.Left = controlClentPoint.X;
                    control.Top = controlClentPoint.Y;

                    AddToContainer(host, control);

                    tran.Commit();
                }
                catch (Exception)
                {
                    tran.Cancel();
                }
            }

            private XRControl CreateSingleFieldControl(TargetBand targetBand, DataInfo data, bool bStandardDrop)
            {
                // Standard drops use XRLabel, others SingleFieldDropType, but a byte[] column
                // switches to RichTextFieldDropType either way. Columns must already be filled by
                // MapColumns, which ChangeDataSource does for DataTable, DataView and DataSet
                // sources.
                Type type = (bStandardDrop) ? typeof(XRLabel) : SingleFieldDropType;
                DataColumn col = Columns.ContainsKey(data.Member) ? Columns[data.Member] : null;
                if (col != null && col.DataType == typeof(Byte[]))
                    type = RichTextFieldDropType;

                // Activator.CreateInstance needs a public parameterless constructor on the chosen
                // type.
                XRControl newControl = System.Activator.CreateInstance(type) as XRControl;
                FormatControl(targetBand, data, newControl);
                return newControl;
            }

            /// <summary>
            /// Starting from the dropTarget , create a new control and then try to promote to the dropTarget
            /// dropTarget - the control that the user clicked on 
            /// controlClientPoint - the point of the click client coordinate of dropTarget
            /// </summary>
            private void DropMultipleFields(XRControl dropTarget, DataInfo[] droppedData, Point controlClientPoint, TargetBand targetBand, bool bStandardDrop)
            {
                // Adjust controlClientPoint because drop to an empty Band
                if (dropTarget.Controls.Count == 0)
                {
                    // An empty band gets the table at its top-left corner, wherever the mouse was.
                    controlClientPoint.X = 0;
                    controlClientPoint.Y = 0;
                }

                // The whole table build, including its nested AddToContainer transactions, commits
                // or cancels as one unit.
                DesignerTransaction tran = host.CreateTransaction("DropField");

                try
                {
                    XtraReport report = dropTarget.Report as XtraReport;

                    int width;
                    // Bands directly under the report span the printable width, PageWidth minus
                    // both margins; other containers use their own width. Example: page 850,
                    // margins 100 and 100, drop X 50 gives 850-100-100-50 = 600.
                    if (dropTarget.Parent is XtraReport)
                        width = report.PageWidth - report.Margins.Left - report.Margins.Right;
                    else
                        width = dropTarget.Width;

                    width = width - controlClientPoint.X;

                    // Table look: 1-unit silver border on all sides, 25 units high, filling the
                    // remaining width from the drop point.
                    XRTable table = new XRTable();
                    {
                        table.BorderWidth = 1;
                        table.Borders = BorderSide.All;
                        table.BorderColor = Color.Silver;
                        
                        table.Left = controlClientPoint.X;
                        table.Top = controlClientPoint.Y;
                        table.Width = width;
                        table.Height = 25;

                        switch (targetBand)
                        {
                            case TargetBand.ReportHeader:
                                break;
                            case TargetBand.Detail:
                                break;
                            case TargetBand.ReportFooter:
                                break;
                        }
                    }

                    // suppressTableRow is raised only around adding the table, so
                    // designer_ComponentAdded removes the row the designer creates automatically
                    // and the row below is the only one.
                    suppressTableRow = true;
                    AddToContainer(host, table);
                    suppressTableRow = false;

                    // The row spans the full table width and is registered with the host before
                    // being attached to the table.
                    XRTableRow newRow = new XRTableRow() { Width = width }; 
                    {
                    }
                    AddToContainer(host, newRow);
                    table.Rows.Add(newRow);

                    /* Arrange fields in order */

                    ArrayList sortedColumns = new ArrayList();
                    // Only columns found in the map take part, and Guid and byte[] columns are
                    // skipped. Each DataInfo is stored in the column's ExtendedProperties under
                    // "DataInfo" so it can be recovered after sorting; the prior entry is removed
                    // first because adding an existing key to that collection throws.
                    foreach (DataInfo data in droppedData)
                    {
                        if (Columns.ContainsKey(data.Member))
                        {
                            DataColumn column = Columns[data.Member];
                            if (column.DataType != typeof(Guid) && column.DataType != typeof(Byte[]))
                            {
                                column.ExtendedProperties.Remove("DataInfo");
                                column.ExtendedProperties.Add("DataInfo", data);
                                sortedColumns.Add(column);
                            }
                        }
                    }

                    // Perform sorting
                    sortedColumns.Sort(new ColumnSorter());

                    foreach (DataColumn column in sortedColumns)
                    {
                        DataInfo data = column.ExtendedProperties["DataInfo"] as DataInfo;
                        XRTableCell newCell = CreateMultiFieldControl(targetBand, data, bStandardDrop);
                        // Integer division shares the width equally, so 600 over 4 columns gives
                        // 150 each, while 600 over 7 gives 85 each and leaves 5 unused.
                        newCell.Width = width/sortedColumns.Count;
                        AddToContainer(host, newCell);
                        newRow.Cells.Add(newCell);
                    }

                    // For reports measured in tenths of a millimetre the cell widths and table
                    // width are assigned again once every cell is in the row.
                    if (report.ReportUnit == ReportUnit.TenthsOfAMillimeter) // ForceLayOut
                    {
                        foreach (XRTableCell cell in newRow.Cells)
                            cell.Width = width/sortedColumns.Count;

                        table.Width = width;
                    }

                    // Performs layout of the children
                    newRow.PerformLayout();
                    table.PerformLayout();

                    // Setting the Band height to the table height
                    if (dropTarget.Controls.Count == 1)
                        dropTarget.Height = table.Height;

                    tran.Commit();

                }
                catch (Exception e)
                {
                    // Failures are logged through fcTracing and the transaction is cancelled,
                    // removing the partly built table.
                    fcTracing.LogError(e);
                    tran.Cancel();
                }
            }

            private XRTableCell CreateMultiFieldControl(TargetBand targetBand, DataInfo data, bool bStandardDrop)
            {
                // No byte[] override is needed here because DropMultipleFields has already
                // excluded byte[] columns.
                Type type = (bStandardDrop) ? typeof(XRTableCell) : MultipleFieldDropType;
                XRTableCell newControl = System.Activator.CreateInstance(type) as XRTableCell;
                FormatControl(targetBand, data, newControl);
                return newControl;
            }

            /* help methods */

            private void FormatControl(TargetBand targetBand, DataInfo data, XRControl myControl)
            {
                // Picks the bound property: byte[] columns bind CompressedRtf, other columns on
                // XRRichText controls bind Rtf, and everything else binds Text. An existing
                // binding for that property is re-pointed with Assign rather than duplicated.
                DataColumn col = Columns.ContainsKey(data.Member) ? Columns[data.Member] : null;
                bool isImage = (col != null && col.DataType == typeof(Byte[]));
                string bindingPropName = (isImage ? "CompressedRtf" : ((myControl is XRRichText) ? "Rtf" : "Text"));

                XRBinding binding = myControl.DataBindings[bindingPropName];
                if (binding != null)
                {
                    binding.Assign(data.Source, data.Member);
                }
                else
                {
                    binding = new XRBinding(bindingPropName, data.Source, data.Member);
                    myControl.DataBindings.Add(binding);
                }

                // Numbers are right-aligned with the N0 format and right padding, dates
                // left-aligned with the short-date format and left padding, and other types
                // left-aligned with left padding and no format string. A column missing from the
                // map falls through to the last case.
                if (IsNumericColumn(col))
                {
                    myControl.TextAlignment = TextAlignment.MiddleRight;
                    binding.FormatString = currentCultureNumberFormat;
                    myControl.Padding = rightPadding;
                }
                else if (IsDateColumn(col))
                {
                    myControl.TextAlignment = TextAlignment.MiddleLeft;
                    binding.FormatString = currentCultureDateFormat;
                    myControl.Padding = leftPadding;
                }
                else
                {
                    myControl.TextAlignment = TextAlignment.MiddleLeft;
                    myControl.Padding = leftPadding;
                }
            }

            private static void AddToContainer(IDesignerHost host, DevExpress.XtraReports.UI.XRControl control)
            {
                // Each added control gets its own nested transaction; exceptions are absorbed
                // here, so the caller's transaction still commits without that control.
                DesignerTransaction tran = host.CreateTransaction("Create component(s)");
                try
                {
                    ReportDesigner.AddToContainer(host, control);
                    tran.Commit();
                }
                catch
                {
                    tran.Cancel();
                }
            }

            #region Helper Methods

            /// <summary>
            /// Ex - "MyReport" => "My Report"
            /// </summary>
            private static string CamelSpace(string source)
            {
                // wasLower marks that the last character was a lowercase letter; isSpace marks
                // that it was a character other than a letter, space or dot.
                bool wasLower = false;
                bool isSpace = false;
                StringBuilder sb = new StringBuilder();

                foreach (char s in source)
                {
                    // An upper
                    if (s >= 'A' && s <= 'Z')
                    {
                        // A space goes before an uppercase letter that follows a lowercase letter
                        // or another character. Example "MyReport": M, y, then R after a lowercase
                        // letter gives "My Report".
                        if (wasLower || isSpace)
                            sb.Append(' ');

                        sb.Append(s);
                        wasLower = false;
                        isSpace = false;
                    }
                    else if (s >= 'a' && s <= 'z')
                    {
                        // A lowercase letter only gets a space after another character, e.g. "A1b"
                        // becomes "A 1 b".
                        if (isSpace)
                            sb.Append(' ');

                        sb.Append(s);
                        wasLower = true;
                        isSpace = false;
                    }
                    else if (s == ' ' || s == '.')
                    {
                        // Spaces and dots are copied and reset both flags, so no extra space is
                        // inserted next to them.
                        isSpace = false;
                        wasLower = false;
                        sb.Append(s);
                    }
                    else
                    {
                        // Other characters such as digits start a new word once, so "Order22"
                        // becomes "Order 22".
                        if (!isSpace)
                            sb.Append(' ');

                        sb.Append(s);
                        wasLower = false;
                        isSpace = true;
                    }
                }

                // Without at least one space the text is returned as built.
                string[] parts = sb.ToString().Split(' ');
                if (parts.Length < 2)
                    return sb.ToString();

                // IDs => empty, but acronyms are not touched
                if (parts[0].Length < 4 && parts[0] == parts[0].ToLower())
                    sb.Remove(0, parts[0].Length + 1);

                return sb.ToString();
            }

            private static TargetBand GetTargetBandType(XRControl control)
            {
                // Header and footer band types are tested one by one; any other control, including
                // the detail band, maps to Detail.
                if (control is PageHeaderBand)
                    return TargetBand.PageHeader;
                if (control is GroupHeaderBand)
                    return TargetBand.GroupHeader;
                if (control is ReportHeaderBand)
                    return TargetBand.ReportHeader;
                if (control is PageFooterBand)
                    return TargetBand.PageFooter;
                if (control is GroupFooterBand)
                    return TargetBand.GroupFooter;
                if (control is ReportFooterBand)
                    return TargetBand.ReportFooter;
                return TargetBand.Detail;
            }

            private static bool IsControlContainer(XRControl control)
            {
                // Only bands and XRPanel count as places a dropped control can live.
                return (control is Band || control is XRPanel);
            }

            private static bool IsDateColumn(DataColumn col)
            {
                // Matching is by type Name; a null column (not in the map) is never a date.
                if (col != null)
                    switch (col.DataType.Name)
                    {
                        case "DateTime":
                            return true;
                    }
                return false;
            }

            private static bool IsNumericColumn(DataColumn col)
            {
                // Integer, floating-point and decimal types count as numeric; Boolean and Char do
                // not, and a null column returns false.
                if (col != null)
                    switch (col.DataType.Name)
                    {
                        case "Int16":
                        case "UInt16":
                        case "Int32":
                        case "UInt32":
                        case "Int64":
                        case "UInt64":
                        case "Byte":
                        case "SByte":
                        case "Single":
                        case "Double":
                        case "Decimal":
                            return true;
                    }
                return false;
            }

            /// <summary>
            /// Static map from ColumnName to DataColumn shared by every handler and designer
            /// instance; each MapColumns call replaces it with a new dictionary. The default string
            /// comparer is case-sensitive, so a DataInfo.Member must match the column name exactly.
            /// </summary>
            static IDictionary<string, DataColumn> dataFieldToColumnMap;
            public static void MapColumns(DataTable dataTable)
            {
                dataFieldToColumnMap = new Dictionary<string, DataColumn>();
                foreach (DataColumn col in dataTable.Columns)
                {
                    dataFieldToColumnMap.Add(col.ColumnName, col);
                }
            }

            public static IDictionary<string, DataColumn> Columns
            {
                get { return dataFieldToColumnMap; }
            }

            #endregion

            #endregion
        }

        /// <summary>
        /// Registered on the designer host in report_DesignerLoaded; each GetDragHandler call
        /// returns a new MyFieldDragHandler for the same host and report.
        /// </summary>
        public class MyFieldListDragDropService : IFieldListDragDropService
        {
            IDesignerHost _designerHost = null;
            XtraReport _report = null;
            public MyFieldListDragDropService(IDesignerHost designerHost, XtraReport report)
            {
                _designerHost = designerHost;
                _report = report;
            }

            public IDragHandler GetDragHandler()
            {
                return new MyFieldDragHandler(_designerHost, _report);
            }
        }

        #endregion

        #region CommandHandler registry

        /// <summary>
        /// Signature for registered command handlers; returning true marks the command as handled.
        /// </summary>
        public delegate bool CommandHandler(fcCustomEndUserDesigner designer, DevExpress.XtraReports.UserDesigner.XRDesignPanel designPanel, XtraReport report, object[] args);

        /// <summary>
        /// Maps each ReportCommand to an ArrayList of CommandHandler delegates, run in registration
        /// order.
        /// </summary>
        public Hashtable _commandHandlers = new System.Collections.Hashtable();

        #endregion

        #region ctor, init, etc

        #region ctor

        public fcCustomEndUserDesigner(DevExpress.XtraReports.UI.XtraReport report, bool xmlDataSource)
        {
            // Set before init so DesignerHostLoaded, which trims the toolbox for XML sources, sees
            // the value.
            HasXmlDataSource = xmlDataSource;

            // Initialize toolbox and properties/grid events
            init(report);
        }

        public fcCustomEndUserDesigner(DevExpress.XtraReports.UI.XtraReport report)
        {
            init(report);
        }

        private void init(DevExpress.XtraReports.UI.XtraReport report)
        {
            // Subscribed before OpenReport so it is in place when the report's designer host
            // loads.
            DesignPanel.DesignerHostLoaded += new DevExpress.XtraReports.UserDesigner.DesignerLoadedEventHandler(DesignPanel_DesignerHostLoaded);

            // Change dataset to datatable. Because of the Binding dataset to datatable to dataview.
            if (report.DataSource is DataSet)
            {
                DataSet ds = report.DataSource as DataSet;
                // A DataSet is replaced by the table its DataMember names, or by its first table;
                // DataMember is then cleared because the source is now that table itself. A
                // DataSet with no tables and no DataMember stays a DataSet.
                if (report.DataMember != null && report.DataMember.Length > 0)
                {
                    report.DataSource = ds.Tables[report.DataMember];
                }
                else if (ds.Tables.Count > 0)
                {
                    report.DataSource = ds.Tables[0];
                }
                report.DataMember = null;
            }


            // Convert a dataView to DataTable because of the datatable drag and drop issue
            if (report.DataSource is DataView)
            {
                DataView view = report.DataSource as DataView;

                // Extract original table from view
                DataTable table = view.Table;

                // Copy filters from view to table's default view
                if (table.DefaultView != view)
                {
                    // The view's filters and sort move to the table's default view so the designer
                    // shows the same rows; if the view already is the default view nothing needs
                    // copying.
                    table.DefaultView.RowFilter = view.RowFilter;
                    table.DefaultView.RowStateFilter = view.RowStateFilter;
                    table.DefaultView.Sort = view.Sort;
                }

                report.DataSource = table;
            }
            // Builds the static column map that the drag handler and DesignPanel_ComponentChanged
            // rely on.
            ChangeDataSource(report.DataSource);


            // Add ExitCommandHandler
            report.DesignerLoaded += new DevExpress.XtraReports.UserDesigner.DesignerLoadedEventHandler(report_DesignerLoaded);

            OpenReport(report);
            // The dock panels are looked up after OpenReport; their titles get the shortcut keys
            // that ProcessKeyPreview handles.
            props = this.DesignDockManager[DevExpress.XtraReports.UserDesigner.DesignDockPanelType.PropertyGrid] as DevExpress.XtraReports.UserDesigner.PropertyGridDockPanel;
            fields = this.DesignDockManager[DevExpress.XtraReports.UserDesigner.DesignDockPanelType.FieldList] as DevExpress.XtraReports.UserDesigner.FieldListDockPanel;

            fields.Text = "[F3] " + fields.Text;
            fields.ShowNodeToolTips = false;

            ActivateFieldList();

            props.ShowCategories = false;
            props.ShowDescription = true;

            props.Text = "[F4] " + props.Text;

            // The following line doesn't work if it before OpenReport(Report)
            DesignPanel.ComponentAdded += new System.ComponentModel.Design.ComponentEventHandler(designer_ComponentAdded);
            DesignPanel.SelectionChanged += new EventHandler(designer_SelectionChanged);
            DesignPanel.ComponentChanged += new ComponentChangedEventHandler(DesignPanel_ComponentChanged);

            // Add a custom command handler
            DesignPanel.AddCommandHandler(this);
        }
        #endregion

        #region Methods and Event handlers
        /// <summary>
        /// Set by both designer-loaded handlers; DesignerHost returns it and is null until one of
        /// them has run.
        /// </summary>
        private IDesignerHost host;

        /// <summary>
        /// Raised on WM_SYSKEYDOWN and lowered by the next SelectionChanged or WM_SYSKEYUP; while
        /// it is up, selecting a table selects all its cells instead.
        /// </summary>
        bool bSelectCells;
        public bool HasXmlDataSource = false;

        private void DesignPanel_DesignerHostLoaded(object sender, DesignerLoadedEventArgs e)
        {
            this.host = e.DesignerHost;

            // DesignerHost reads the host field assigned on the previous line, so this order is
            // required.
            IToolboxService toolBox = DesignerHost.GetService(typeof(IToolboxService)) as IToolboxService;

            // Use a standard implementation of the XRDeisgn Form from the `Win Report Designer - Standalone Designer` Example
            if (HasXmlDataSource == true)
            {
                // For XML data sources these items are removed from the "Standard Controls"
                // toolbox category, matching display names without regard to case.
                string[] titleNames = {
                                          "xrline"
                                          , "xrshape"
                                          , "xrbarcode"
                                          , "xrzipcode"
                                          , "xrpivotgrid"
                                          , "xrpageinfo"
                                          , "xrpagebreak"
                                          , "xrcrossbandline"
                                          , "xrcrossbandbox"
                                      };

                ToolboxItemCollection items = toolBox.GetToolboxItems("Standard Controls");
                foreach (ToolboxItem item in items)
                {
                    foreach (string titleName in titleNames)
                    {
                        if (item.DisplayName.Equals(titleName, StringComparison.InvariantCultureIgnoreCase))
                            toolBox.RemoveToolboxItem(item);
                    }
                }
            }

            // Added on every host load, so CloseFile closes this form or its parent form.
            DesignPanel.AddCommandHandler(new ExitCommandHandler(this));

            // Disallow CutReport, CopyReport and PasteReport commands
            DesignPanel.SetCommandVisibility(DevExpress.XtraReports.UserDesigner.ReportCommand.CopyReport, DevExpress.XtraReports.UserDesigner.CommandVisibility.None);
            DesignPanel.SetCommandVisibility(DevExpress.XtraReports.UserDesigner.ReportCommand.PasteReport, DevExpress.XtraReports.UserDesigner.CommandVisibility.None);
            DesignPanel.SetCommandVisibility(DevExpress.XtraReports.UserDesigner.ReportCommand.CutReport, DevExpress.XtraReports.UserDesigner.CommandVisibility.None);
        }

        /// <summary>
        /// A change with no Member is a whole-component change; for fcReportRichText it moves Rtf
        /// or Text bindings whose column holds byte[] data onto CompressedRtf, the same property
        /// FormatControl uses for such columns. Bindings are gathered first and changed afterwards
        /// so DataBindings is not modified while it is being enumerated.
        /// </summary>
        void DesignPanel_ComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // Because we perform formatting of several control properties related to the field type (dragged binded to),
            // we have to solve the problem of the data type, that is defined only at the moment of binding,
            // and - for the RichText component - at the moment of the Rtf property beeing changed.
            if (e.Component is fcReportRichText)
            {
                fcReportRichText rtf = e.Component as fcReportRichText;
                if (e.Member == null)
                {
                    List<XRBinding> changes = new List<XRBinding>();
                    foreach (XRBinding binding in rtf.DataBindings)
                    {
                        if (binding.PropertyName == "Rtf" || binding.PropertyName == "Text")
                        {
                            IDictionary<string, DataColumn> columns = MyFieldDragHandler.Columns;
                            DataColumn col = (columns != null && binding.DataMember != null && columns.ContainsKey(binding.DataMember)) ? columns[binding.DataMember] : null;
                            if (col != null && col.DataType == typeof(Byte[]))
                                changes.Add(binding);
                        }
                    }

                    // Move bindings to the CompressedRtf property of the binded data type is image
                    foreach (XRBinding binding in changes)
                    {
                        // The new CompressedRtf binding keeps the old source, member and format
                        // string before the old binding is removed.
                        rtf.DataBindings.Add("CompressedRtf", binding.DataSource, binding.DataMember, binding.FormatString);
                        rtf.DataBindings.Remove(binding);
                    }
                }
            }
        }
        #endregion




        public DevExpress.XtraReports.UserDesigner.FieldListDockPanel FieldListDockPanel
        {
            get { return fields; }
        }

        public DevExpress.XtraReports.UserDesigner.PropertyGridDockPanel PropertyGridDockPanel
        {
            get { return props; }
        }

        public System.ComponentModel.Design.IDesignerHost DesignerHost
        {
            get { return host; }
        }

        public void ChangeDataSource(object dataSource)
        {
            // DataView gives its Table and DataSet its first table, ignoring any DataMember; only
            // a DataTable result rebuilds the map, so other sources leave the previous map in
            // place.
            object inner = dataSource;
            if (inner is DataView)
                inner = (inner as DataView).Table;
            else if (dataSource is DataSet)
                inner = (inner as DataSet).Tables[0];

            if (inner is DataTable)
                MyFieldDragHandler.MapColumns(inner as DataTable);
        }

        #endregion

        #region ICommandHandler

        /// <summary>
        /// Register a handler for a command
        /// </summary>
        public void AddCommandHandler(ReportCommand command, CommandHandler handler)
        {
            // Created on demand; the same delegate may be added more than once and then runs once
            // per entry.
            if (_commandHandlers == null)
                _commandHandlers = new Hashtable();

            ArrayList handlers = null;
            if (_commandHandlers.ContainsKey(command))
            {
                handlers = _commandHandlers[command] as ArrayList;
            }
            else
            {
                handlers = new ArrayList();
                _commandHandlers.Add(command, handlers);
            }

            handlers.Add(handler);
        }

        public void RemoveCommandHandler(ReportCommand command, CommandHandler handler)
        {
            if (_commandHandlers == null)
                return;

            if (!_commandHandlers.ContainsKey(command))
                return;

            // ArrayList.Remove removes only the first equal delegate; the command key stays even
            // when its list becomes empty.
            ArrayList handlers = _commandHandlers[command] as ArrayList;
            handlers.Remove(handler);
        }

        #region ICommandHandler Members

        public bool CanHandleCommand(DevExpress.XtraReports.UserDesigner.ReportCommand command)
        {
            if (_commandHandlers == null)
                return false;

            // True for any command ever registered, including one whose handler list has since
            // been emptied.
            return _commandHandlers.ContainsKey(command);
        }

        public void HandleCommand(DevExpress.XtraReports.UserDesigner.ReportCommand command, object[] args, ref bool handled)
        {
            // Every registered delegate runs even after one returns true; handled becomes true if
            // any returns true and otherwise keeps the caller's value.
            ArrayList handlers = _commandHandlers[command] as ArrayList;

            foreach (CommandHandler handler in handlers)
            {
                if (handler(this, this.DesignPanel, this.DesignPanel.Report, args))
                    handled = true;
            }
        }

        #endregion

        #endregion

        #region Initialization, rendering

        protected override bool ProcessKeyPreview(ref Message m)
        {
            IntPtr wParam = (IntPtr)m.WParam;
            IntPtr lParam = (IntPtr)m.LParam;

            switch (m.Msg)
            {
                // Key down
                case 0x100:
                    switch ((Keys)wParam)
                    {
                        // Switch to the Designer
                        case Keys.F2:
                            ActivateDesigner();
                            return true;
                        // Switch to the FieldList
                        case Keys.F3:
                            ActivateFieldList();
                            return true;
                        // Switch to the PropertyGrid
                        case Keys.F4:
                            ActivatePropertyGrid();
                            return true;
                        default:
                            break;
                    }
                    break;
                // system key down
                case 0x104:
                    bSelectCells = true;
                    break;
                // system key up
                case 0x105:
                    // WM_SYSKEYUP passes on if the flag is still set, clearing it; if
                    // designer_SelectionChanged has already cleared it, the key-up is swallowed.
                    if (bSelectCells)
                        bSelectCells = false;
                    else
                        return true;
                    break;
            }

            return base.ProcessKeyPreview(ref m);
        }

        private void ActivatePropertyGrid()
        {
            DevExpress.XtraReports.UserDesigner.DesignDockPanel container = this.props.Parent as DevExpress.XtraReports.UserDesigner.DesignDockPanel;

            // Shows the dock container, then focuses down the panel's control tree through the
            // first child at each of four levels, which must all exist.
            container.Show();
            props.Controls[0].Focus();
            props.Controls[0].Controls[0].Controls[0].Controls[0].Focus();
        }

        private void ActivateDesigner()
        {
            // Activates the design surface and gives it keyboard focus.
            DesignPanel.Activate();
            DesignPanel.Focus();
        }

        private void ActivateFieldList()
        {
            Control parent = this.fields.Parent;

            // Makes the field list visible; it is also called from init so the list is shown when
            // the designer opens.
            fields.Show();
        }

        #endregion

        private void designer_ComponentAdded(object sender, ComponentEventArgs e)
        {
            // Only while DropMultipleFields is adding its table is an exact XRTableRow taken out
            // of its table, since that drop adds its own row with its own cells.
            if (fcCustomEndUserDesigner.suppressTableRow && e.Component.GetType() == typeof(XRTableRow))
            {
                // Remove auto-created tablecell because we have our own implementation of creating tablecell
                XRTableRow autoRow = (e.Component as XRTableRow);
                XRTable tableParent = autoRow.Table;
                tableParent.Rows.Remove(autoRow);
            }
        }

        private void designer_SelectionChanged(object sender, EventArgs e)
        {
            // While the system key is held, selecting a table turns into selecting every cell of
            // every row; the flag is cleared whether or not a table was selected.
            if (bSelectCells)
            {
                ISelectionService selSvc = this.DesignPanel.GetService(typeof(ISelectionService)) as ISelectionService;
                XRControl primaryControl = selSvc.PrimarySelection as XRControl;
                if (primaryControl is XRTable)
                {
                    XRTable table = primaryControl as XRTable;
                    List<XRTableCell> controls = new List<XRTableCell>();

                    foreach (XRTableRow row in table.Rows)
                    {
                        foreach (XRTableCell cell in row.Cells)
                        {
                            controls.Add(cell);
                        }
                    }

                    selSvc.SetSelectedComponents(controls);
                }
                bSelectCells = false;
            }
        }

        void report_DesignerLoaded(object sender, DesignerLoadedEventArgs e)
        {
            this.host = e.DesignerHost;

            // Use *MY* version of DragHandler
            e.DesignerHost.RemoveService(typeof(IFieldListDragDropService));
            e.DesignerHost.AddService(typeof(IFieldListDragDropService), new MyFieldListDragDropService(e.DesignerHost, sender as XtraReport));

            IMenuCommandService menuService = e.DesignerHost.GetService(typeof(IMenuCommandService)) as IMenuCommandService;

            // Add the Shaded Label to the toolbox
            IToolboxService toolBox = e.DesignerHost.GetService(typeof(IToolboxService)) as IToolboxService;
            // Adds three custom control types to the toolbox under the "Shaded" display names.
            ToolboxItem toolBoxItem1 = new System.Drawing.Design.ToolboxItem(typeof(SelveVik.fcReportLabel))
            {
                DisplayName = "Shaded Label"
            };
            toolBox.AddToolboxItem(toolBoxItem1);

            ToolboxItem toolBoxItem2 = new System.Drawing.Design.ToolboxItem(typeof(SelveVik.fcReportShape))
            { DisplayName = "Shaded Shape" };
            toolBox.AddToolboxItem(toolBoxItem2);

            ToolboxItem toolBoxItem3 = new ToolboxItem(typeof(fcReportRichText))
                                           {DisplayName = "Shaded RichText"};
            toolBox.AddToolboxItem(toolBoxItem3);
        }

        public void CloseWithoutSaving()
        {
            // Closes the form directly, without going through the CloseFile command.
            this.Close();
        }

        #region XtraReport Designer

        /// <summary>
        /// Sets the design panel to 536 by 842 and the form's client area to 951 by 1145, and keeps
        /// the panel at child index 0.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this.xrDesignPanel)).BeginInit();
            this.SuspendLayout();
            // 
            // xrDesignPanel
            // 
            this.xrDesignPanel.Size = new System.Drawing.Size(536, 842);
            // 
            // fcCustomEndUserDesigner
            // 
            this.ClientSize = new System.Drawing.Size(951, 1145);
            this.Name = "fcCustomEndUserDesigner";
            this.Controls.SetChildIndex(this.xrDesignPanel, 0);
            ((System.ComponentModel.ISupportInitialize)(this.xrDesignPanel)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }

}

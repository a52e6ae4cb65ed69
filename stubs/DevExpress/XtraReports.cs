// Stand-in for DevExpress XtraReports, which can't be had here: own code written from this project's
// callers. The report object model is real (bands and controls nest, bindings read the report's data,
// layouts save and load in this stand-in's own plain XML); printing lays each band's controls out
// with their bound values into pages of bricks (see XtraPrinting.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraReports.Native.Data;

namespace DevExpress.XtraReports
{
    /// <summary>
    /// Builds the report object tree and feeds it data for printing. Reports own bands through
    /// BandCollection, which also adds each band to the report's Controls. XRControlCollection sets
    /// each child's parent and takes it out of any other parent first, and a control's font,
    /// colours and alignment fall back to its parent's when left unset. For each row,
    /// GetCurrentColumnValue reads the current DataRowView or list item and, failing that, asks the
    /// parent reports. UpdateBindingCore writes bound values into properties by reflection.
    /// MakeBrick then gives a brick the control's state and the look of each formatting rule that
    /// holds, and places it.
    /// </summary>
    public enum ScriptLanguage { CSharp, VisualBasic, JScript }
}

namespace DevExpress.XtraReports.Native.Data
{
    /// <summary>
    /// Finds the data a binding names: the column of a DataMember path in the report's data.
    /// </summary>
    public class XRDataContext
    {
        /// <summary>
        /// The column part of a data member: "Orders.Total" gives "Total".
        /// </summary>
        public string GetColumnName(object dataSource, string dataMember)
        {
            if (string.IsNullOrEmpty(dataMember)) return dataMember;
            int dot = dataMember.LastIndexOf('.');
            return dot < 0 ? dataMember : dataMember.Substring(dot + 1);
        }
    }
}

namespace DevExpress.XtraReports.Native
{
    /// <summary>
    /// A node of the designer's field list: a data member of the report's data.
    /// </summary>
    public class DataMemberListNode : DevExpress.XtraTreeList.Nodes.TreeListNode
    {
        public DataMemberListNode(string dataMember, int id, DevExpress.XtraTreeList.Nodes.TreeListNodes owner)
            : base(id, owner)
        {
            DataMember = dataMember;
        }

        public string DataMember { get; private set; }
        public object DataSource { get; set; }
    }
}

namespace DevExpress.XtraCharts
{
    public class Series
    {
        public Series() { }
        public Series(string name, ViewType view) { Name = name; View = view; }
        public string Name { get; set; }
        public ViewType View { get; set; }
        public string ArgumentDataMember { get; set; }
        public List<string> ValueDataMembers { get; } = new List<string>();
        public object DataSource { get; set; }
        public override string ToString() { return Name; }
    }

    public enum ViewType { Bar, Line, Pie, Area, Point, StackedBar, Doughnut, Spline }

    public class SeriesCollection : List<Series>
    {
        public void AddRange(Series[] series) { base.AddRange(series); }
    }
}

namespace DevExpress.XtraReports.UI
{
    public enum BandKind { TopMargin, ReportHeader, PageHeader, GroupHeader, Detail, DetailReport, GroupFooter, ReportFooter, PageFooter, BottomMargin }
    public enum ReportUnit { HundredthsOfAnInch, TenthsOfAMillimeter }
    public enum XRColumnSortOrder { None, Ascending, Descending }
    public enum SummaryFunc { Avg, Count, Sum, RecordNumber, Percentage, Max, Min, Median, Var, VarP, StdDev, StdDevP, DAvg, DCount, DSum, DVar, DVarP, DStdDev, DStdDevP, RunningSum }
    public enum SummaryRunning { None, Group, Page, Report }
    public enum PageInfo { None, Number, NumberOfTotal, RomanLowNumber, RomanHiNumber, DateTime, UserName }
    public enum ImageSizeMode { Normal, StretchImage, AutoSize, CenterImage, ZoomImage, Squeeze }

    public class ChangeEventArgs : EventArgs
    {
        public ChangeEventArgs(string propName, object oldValue, object newValue) { PropName = propName; OldValue = oldValue; NewValue = newValue; }
        public string PropName { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class SaveComponentsEventArgs : EventArgs
    {
        public SaveComponentsEventArgs(IList components) { Components = components; }
        public IList Components { get; private set; }
    }

    /// <summary>
    /// Binds a property of a control to a data member of the report's data.
    /// </summary>
    public class XRBinding
    {
        public XRBinding() { }
        public XRBinding(string propertyName, object dataSource, string dataMember) : this(propertyName, dataSource, dataMember, "") { }
        public XRBinding(string propertyName, object dataSource, string dataMember, string formatString)
        {
            PropertyName = propertyName; DataSource = dataSource; DataMember = dataMember; FormatString = formatString;
        }

        public string PropertyName { get; set; }
        public object DataSource { get; set; }
        public string DataMember { get; set; }
        public string FormatString { get; set; } = "";
        public XRControl Control { get; internal set; }

        public void Assign(object dataSource, string dataMember)
        {
            DataSource = dataSource;
            DataMember = dataMember;
        }

        internal string Format(object value)
        {
            if (value == null || value is DBNull) return "";
            if (string.IsNullOrEmpty(FormatString)) return Convert.ToString(value, CultureInfo.CurrentCulture);
            try { return string.Format(CultureInfo.CurrentCulture, FormatString, value); }
            catch (FormatException) { return value.ToString(); }
        }
    }

    public class XRBindingCollection : CollectionBase
    {
        private readonly XRControl owner;
        internal XRBindingCollection(XRControl owner) { this.owner = owner; }

        public int Add(XRBinding binding) { binding.Control = owner; return List.Add(binding); }
        public int Add(string propertyName, object dataSource, string dataMember, string formatString) { return Add(new XRBinding(propertyName, dataSource, dataMember, formatString)); }
        public int Add(string propertyName, object dataSource, string dataMember) { return Add(new XRBinding(propertyName, dataSource, dataMember)); }
        public void AddRange(XRBinding[] bindings) { foreach (XRBinding b in bindings) Add(b); }
        public void Remove(XRBinding binding) { List.Remove(binding); }
        public XRBinding this[int index] { get { return (XRBinding)List[index]; } }
        public XRBinding this[string propertyName] { get { foreach (XRBinding b in List) if (b.PropertyName == propertyName) return b; return null; } }
    }

    public class FormattingRuleAppearance
    {
        public Color BackColor { get; set; } = Color.Empty;
        public Color ForeColor { get; set; } = Color.Empty;
        public Color BorderColor { get; set; } = Color.Empty;
        public Font Font { get; set; }
        public BorderSide? Borders { get; set; }
        public TextAlignment? TextAlignment { get; set; }
        public bool? Visible { get; set; }
    }

    /// <summary>
    /// A formatting applied to a control when its condition holds for the current row. Conditions
    /// are of the form "[Column] op value", op one of = != &lt;&gt; &lt; &lt;= &gt; &gt;=.
    /// </summary>
    public class FormattingRule : Component
    {
        public string Name { get; set; }
        public string Condition { get; set; }
        public object DataSource { get; set; }
        public string DataMember { get; set; }
        public FormattingRuleAppearance Formatting { get; } = new FormattingRuleAppearance();

        internal bool Holds(Func<string, object> column)
        {
            if (string.IsNullOrEmpty(Condition)) return false;
            // Only one comparison of a bracketed column with a literal is understood here, and any
            // other condition gives false (one joined with And, or one calling a function).
            // DevExpress instead evaluates the whole criteria expression in Condition.
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(Condition.Trim(), @"^\[([^\]]+)\]\s*(=|==|!=|<>|<=|>=|<|>)\s*(.+)$");
            if (!m.Success) return false;
            object value = column(m.Groups[1].Value);
            string literal = m.Groups[3].Value.Trim().Trim('\'');
            int cmp;
            double a, b;
            if (value != null && !(value is DBNull) && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out a)
                && double.TryParse(literal, NumberStyles.Any, CultureInfo.InvariantCulture, out b))
                cmp = a.CompareTo(b);
            else
                cmp = string.Compare(value == null ? "" : value.ToString(), literal, StringComparison.CurrentCultureIgnoreCase);
            switch (m.Groups[2].Value)
            {
                case "=": case "==": return cmp == 0;
                case "!=": case "<>": return cmp != 0;
                case "<": return cmp < 0;
                case "<=": return cmp <= 0;
                case ">": return cmp > 0;
                default: return cmp >= 0;
            }
        }
    }

    public class FormattingRuleCollection : List<FormattingRule>
    {
    }

    public class FormattingRuleSheet : List<FormattingRule>
    {
    }

    /// <summary>
    /// The scripts of a control's events: each holds the script's source, which the report's
    /// script code runs when the event fires.
    /// </summary>
    public class XRControlScripts
    {
        private readonly XRControl owner;
        internal XRControlScripts(XRControl owner) { this.owner = owner; }

        public string OnBeforePrint { get; set; }
        public string OnAfterPrint { get; set; }
        public string OnPrintOnPage { get; set; }
        public string OnTextChanged { get; set; }

        /// <summary>
        /// An empty handler for the event, named after the control: the start of a new script.
        /// </summary>
        public string GenerateDefaultEventScript(string eventName)
        {
            string name = eventName.StartsWith("On") ? eventName.Substring(2) : eventName;
            string args = name == "PrintOnPage" ? "DevExpress.XtraReports.UI.PrintOnPageEventArgs" : name.Contains("Print") ? "System.Drawing.Printing.PrintEventArgs" : "System.EventArgs";
            return string.Format("private void {0}_{1}(object sender, {2} e) {{\r\n\r\n}}\r\n", owner.Name, name, args);
        }

        internal IEnumerable<KeyValuePair<string, string>> All
        {
            get
            {
                yield return new KeyValuePair<string, string>("OnBeforePrint", OnBeforePrint);
                yield return new KeyValuePair<string, string>("OnAfterPrint", OnAfterPrint);
                yield return new KeyValuePair<string, string>("OnPrintOnPage", OnPrintOnPage);
                yield return new KeyValuePair<string, string>("OnTextChanged", OnTextChanged);
            }
        }
    }

    public class PrintOnPageEventArgs : EventArgs
    {
        public PrintOnPageEventArgs(int pageIndex, int pageCount) { PageIndex = pageIndex; PageCount = pageCount; }
        public int PageIndex { get; private set; }
        public int PageCount { get; private set; }
    }

    public class XRControlCollection : CollectionBase
    {
        private readonly XRControl owner;
        internal XRControlCollection(XRControl owner) { this.owner = owner; }

        public int Add(XRControl control) { return List.Add(control); }
        public void AddRange(XRControl[] controls) { foreach (XRControl c in controls) Add(c); }
        public void Remove(XRControl control) { List.Remove(control); }
        public bool Contains(XRControl control) { return List.Contains(control); }
        public int IndexOf(XRControl control) { return List.IndexOf(control); }
        public void Insert(int index, XRControl control) { List.Insert(index, control); }
        public XRControl this[int index] { get { return (XRControl)List[index]; } }
        public XRControl this[string name] { get { foreach (XRControl c in List) if (c.Name == name) return c; return null; } }

        protected override void OnInsertComplete(int index, object value)
        {
            XRControl c = (XRControl)value;
            if (c.Parent != null && c.Parent != owner) c.Parent.Controls.Remove(c);
            c.SetParent(owner);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            ((XRControl)value).SetParent(null);
        }

        protected override void OnClear()
        {
            foreach (XRControl c in List) c.SetParent(null);
        }
    }

    /// <summary>
    /// A control of a report: its place, look, data bindings and children. Printing makes a brick
    /// of it (CreateBrick) with its text and look.
    /// </summary>
    [ToolboxItem(true), DesignTimeVisible(true)]
    public class XRControl : Component, IBrickOwner
    {
        private XRControl parent;
        private string text = "";
        private Font font;
        private Color foreColor = Color.Empty, backColor = Color.Empty, borderColor = Color.Empty;
        private TextAlignment? textAlignment;
        private int left, top, width = 100, height = 25;

        public event PrintEventHandler BeforePrint;
        public event EventHandler AfterPrint;
        public event EventHandler TextChanged;
        public event EventHandler<PrintOnPageEventArgs> PrintOnPage;

        public XRControl()
        {
            Controls = new XRControlCollection(this);
            DataBindings = new XRBindingCollection(this);
            Scripts = new XRControlScripts(this);
            Borders = BorderSide.None;
            BorderWidth = 1;
            Padding = new PaddingInfo();
            Visible = true;
        }

        #region Properties
        public string Name { get; set; }
        public new object Tag { get; set; }
        public bool Visible { get; set; }
        public bool CanGrow { get; set; } = true;
        public bool CanShrink { get; set; }
        public bool WordWrap { get; set; } = true;
        public bool KeepTogether { get; set; }
        public bool Multiline { get; set; }
        public float Dpi { get; set; } = 100;
        public string StyleName { get; set; }
        public string NavigateUrl { get; set; }
        public string Bookmark { get; set; }
        public int BorderWidth { get; set; }
        public BorderSide Borders { get; set; }
        public PaddingInfo Padding { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public XRControlCollection Controls { get; private set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public XRBindingCollection DataBindings { get; private set; }
        [Browsable(false)]
        public FormattingRuleCollection FormattingRules { get; } = new FormattingRuleCollection();
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public XRControlScripts Scripts { get; private set; }

        [Browsable(false)]
        public XRControl Parent { get { return parent; } }

        public virtual string Text
        {
            get { return text; }
            set
            {
                value = value ?? "";
                if (text == value) return;
                text = value;
                if (TextChanged != null) TextChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The font, colours and alignment come from the parent when the control sets none.
        /// </summary>
        public virtual Font Font
        {
            get { return font ?? (parent != null ? parent.Font : new Font("Times New Roman", 9.75f)); }
            set { font = value; }
        }

        public virtual Color ForeColor
        {
            get { return !foreColor.IsEmpty ? foreColor : parent != null ? parent.ForeColor : Color.Black; }
            set { foreColor = value; }
        }

        public virtual Color BackColor
        {
            get { return !backColor.IsEmpty ? backColor : parent != null ? parent.BackColor : Color.Transparent; }
            set { backColor = value; }
        }

        public virtual Color BorderColor
        {
            get { return !borderColor.IsEmpty ? borderColor : parent != null ? parent.BorderColor : Color.Black; }
            set { borderColor = value; }
        }

        public virtual TextAlignment TextAlignment
        {
            get { return textAlignment ?? (parent != null ? parent.TextAlignment : TextAlignment.TopLeft); }
            set { textAlignment = value; }
        }

        public virtual int Left { get { return left; } set { left = value; } }
        public virtual int Top { get { return top; } set { top = value; } }
        public virtual int Width { get { return width; } set { width = value; } }
        public virtual int Height { get { return height; } set { height = value; } }
        public int Right { get { return Left + Width; } }
        public int Bottom { get { return Top + Height; } }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Point Location { get { return new Point(Left, Top); } set { Left = value.X; Top = value.Y; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Size Size { get { return new Size(Width, Height); } set { Width = value.Width; Height = value.Height; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Rectangle Bounds { get { return new Rectangle(Location, Size); } set { Location = value.Location; Size = value.Size; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PointF LocationF { get { return Location; } set { Location = Point.Round(value); } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SizeF SizeF { get { return Size; } set { Size = System.Drawing.Size.Round(value); } }

        /// <summary>
        /// The report the control belongs to: the first report up its parents.
        /// </summary>
        [Browsable(false)]
        public XtraReportBase Report
        {
            get
            {
                for (XRControl c = this; c != null; c = c.parent)
                    if (c is XtraReportBase) return (XtraReportBase)c;
                return null;
            }
        }

        [Browsable(false)]
        public XtraReport RootReport
        {
            get
            {
                XtraReport root = null;
                for (XRControl c = this; c != null; c = c.parent) if (c is XtraReport) root = (XtraReport)c;
                return root;
            }
        }

        [Browsable(false)]
        public Band Band
        {
            get
            {
                for (XRControl c = this; c != null; c = c.parent) if (c is Band) return (Band)c;
                return null;
            }
        }
        #endregion

        internal void SetParent(XRControl value)
        {
            XRControl old = parent;
            parent = value;
            OnParentChanged(new ChangeEventArgs("Parent", old, value));
        }

        protected virtual void OnParentChanged(ChangeEventArgs e)
        {
        }

        public Color GetEffectiveBackColor() { return BackColor; }
        public Color GetEffectiveForeColor() { return ForeColor; }
        public Font GetEffectiveFont() { return Font; }
        public BorderSide GetEffectiveBorders() { return Borders; }

        public virtual void PerformLayout()
        {
        }

        public IEnumerable<XRControl> AllControls()
        {
            foreach (XRControl c in Controls)
            {
                yield return c;
                foreach (XRControl d in c.AllControls()) yield return d;
            }
        }

        #region Printing
        protected virtual void OnBeforePrint(PrintEventArgs e)
        {
            if (BeforePrint != null) BeforePrint(this, e);
            RootReportScripts("OnBeforePrint", Scripts.OnBeforePrint, e);
        }

        /// <summary>
        /// Unlike OnBeforePrint above, this raises only the event and does not run
        /// Scripts.OnAfterPrint. DevExpress runs the script of each event it raises.
        /// </summary>
        protected virtual void OnAfterPrint(EventArgs e)
        {
            if (AfterPrint != null) AfterPrint(this, e);
        }

        protected virtual void OnPrintOnPage(PrintOnPageEventArgs e)
        {
            if (PrintOnPage != null) PrintOnPage(this, e);
        }

        private void RootReportScripts(string eventName, string script, EventArgs e)
        {
            XtraReport root = RootReport;
            if (root != null && !string.IsNullOrEmpty(script)) root.RunScript(this, script, e);
        }

        internal bool RaiseBeforePrint()
        {
            PrintEventArgs e = new PrintEventArgs();
            OnBeforePrint(e);
            return !e.Cancel;
        }

        internal void RaiseAfterPrint() { OnAfterPrint(EventArgs.Empty); }
        internal void RaisePrintOnPage(int page, int count) { OnPrintOnPage(new PrintOnPageEventArgs(page, count)); }

        protected virtual void BeforeReportPrint()
        {
        }

        protected virtual void AfterReportPrint()
        {
        }

        internal void RaiseBeforeReportPrint()
        {
            BeforeReportPrint();
            foreach (XRControl c in Controls.Cast<XRControl>().ToArray()) c.RaiseBeforeReportPrint();
        }

        internal void RaiseAfterReportPrint()
        {
            foreach (XRControl c in Controls.Cast<XRControl>().ToArray()) c.RaiseAfterReportPrint();
            AfterReportPrint();
        }

        /// <summary>
        /// Puts the current row's values into the bound properties.
        /// </summary>
        protected virtual void UpdateBindingCore(XRDataContext dataContext, ImagesContainer images)
        {
            XtraReportBase report = Report;
            if (report == null) return;
            foreach (XRBinding b in DataBindings)
            {
                object value = report.GetCurrentColumnValue(dataContext.GetColumnName(b.DataSource, b.DataMember));
                PropertyInfo p = GetType().GetProperty(b.PropertyName);
                if (p == null || !p.CanWrite) continue;
                if (p.PropertyType == typeof(string)) p.SetValue(this, b.Format(value), null);
                else if (value != null && !(value is DBNull) && p.PropertyType.IsInstanceOfType(value)) p.SetValue(this, value, null);
                else if (value != null && !(value is DBNull))
                {
                    try { p.SetValue(this, Convert.ChangeType(value, p.PropertyType, CultureInfo.InvariantCulture), null); }
                    catch (InvalidCastException) { }
                    catch (FormatException) { }
                }
            }
        }

        internal void UpdateBinding(XRDataContext context)
        {
            UpdateBindingCore(context, new ImagesContainer());
        }

        /// <summary>
        /// Makes the brick that prints the control; kinds of control make their own kind.
        /// </summary>
        protected virtual VisualBrick CreateBrick(VisualBrick[] childrenBricks)
        {
            return new VisualBrick(this);
        }

        protected virtual void ValidateBrick(VisualBrick brick, RectangleF bounds, PointF offset)
        {
        }

        /// <summary>
        /// Gives the brick the control's text and look, as the formatting rules that hold change it.
        /// </summary>
        protected virtual void PutStateToBrick(VisualBrick brick)
        {
            brick.Text = Text;
            brick.Font = Font;
            brick.ForeColor = ForeColor;
            brick.BackColor = BackColor;
            brick.BorderColor = BorderColor;
            brick.BorderWidth = Borders == BorderSide.None ? 0 : BorderWidth;
            brick.Sides = Borders;
            brick.TextAlignment = TextAlignment;
            brick.Padding = Padding;
        }

        internal VisualBrick MakeBrick(VisualBrick[] children, RectangleF rect, Func<string, object> column)
        {
            VisualBrick brick = CreateBrick(children);
            if (brick == null) return null;
            PutStateToBrick(brick);
            foreach (FormattingRule rule in FormattingRules)
            {
                if (!rule.Holds(column)) continue;
                if (!rule.Formatting.BackColor.IsEmpty) brick.BackColor = rule.Formatting.BackColor;
                if (!rule.Formatting.ForeColor.IsEmpty) brick.ForeColor = rule.Formatting.ForeColor;
                if (!rule.Formatting.BorderColor.IsEmpty) brick.BorderColor = rule.Formatting.BorderColor;
                if (rule.Formatting.Font != null) brick.Font = rule.Formatting.Font;
                if (rule.Formatting.TextAlignment.HasValue) brick.TextAlignment = rule.Formatting.TextAlignment.Value;
            }
            brick.Rect = rect;
            ValidateBrick(brick, rect, rect.Location);
            return brick;
        }

        /// <summary>
        /// Whether the control prints where it stands (its children are laid out inside it).
        /// </summary>
        internal virtual bool PrintsChildren { get { return true; } }
        #endregion
    }

    public class XRSummary
    {
        public SummaryFunc Func { get; set; }
        public SummaryRunning Running { get; set; }
        public string FormatString { get; set; }
        public bool IgnoreNullValues { get; set; }
    }

    public class XRLabel : XRControl
    {
        public XRLabel() { Multiline = false; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public XRSummary Summary { get; } = new XRSummary();
        public bool AutoWidth { get; set; }
        /// <summary>
        /// Binding formatting turns a null or DBNull value into an empty string without reading
        /// NullValueText. DevExpress prints NullValueText when the bound value is null.
        /// </summary>
        public string NullValueText { get; set; }

        protected override VisualBrick CreateBrick(VisualBrick[] childrenBricks)
        {
            return new LabelBrick(this);
        }
    }

    public class XRTableCell : XRLabel
    {
        public XRTableRow Row { get { return Parent as XRTableRow; } }
    }

    public class XRTableCellCollection
    {
        private readonly XRTableRow row;
        internal XRTableCellCollection(XRTableRow row) { this.row = row; }

        public int Count { get { return row.Controls.Count; } }
        public XRTableCell this[int index] { get { return (XRTableCell)row.Controls[index]; } }
        public void Add(XRTableCell cell) { row.Controls.Add(cell); row.Arrange(); }
        public void AddRange(XRTableCell[] cells) { foreach (XRTableCell c in cells) row.Controls.Add(c); row.Arrange(); }
        public void Remove(XRTableCell cell) { row.Controls.Remove(cell); row.Arrange(); }
        public void RemoveAt(int index) { row.Controls.RemoveAt(index); row.Arrange(); }
        public void Insert(int index, XRTableCell cell) { row.Controls.Insert(index, cell); row.Arrange(); }
        public int IndexOf(XRTableCell cell) { return row.Controls.IndexOf(cell); }
        public IEnumerator GetEnumerator() { return row.Controls.GetEnumerator(); }
    }

    /// <summary>
    /// A row of a table: its cells side by side, each as wide as it says.
    /// </summary>
    public class XRTableRow : XRControl
    {
        public XRTableRow() { Cells = new XRTableCellCollection(this); }

        public XRTableCellCollection Cells { get; private set; }
        public XRTable Table { get { return Parent as XRTable; } }

        internal void Arrange()
        {
            int x = 0;
            foreach (XRControl cell in Controls)
            {
                cell.Left = x;
                cell.Top = 0;
                cell.Height = Height;
                x += cell.Width;
            }
        }
    }

    public class XRTableRowCollection
    {
        private readonly XRTable table;
        internal XRTableRowCollection(XRTable table) { this.table = table; }

        public int Count { get { return table.Controls.Count; } }
        public XRTableRow this[int index] { get { return (XRTableRow)table.Controls[index]; } }
        public void Add(XRTableRow row) { table.Controls.Add(row); table.Arrange(); }
        public void AddRange(XRTableRow[] rows) { foreach (XRTableRow r in rows) table.Controls.Add(r); table.Arrange(); }
        public void Remove(XRTableRow row) { table.Controls.Remove(row); table.Arrange(); }
        public void RemoveAt(int index) { table.Controls.RemoveAt(index); table.Arrange(); }
        public IEnumerator GetEnumerator() { return table.Controls.GetEnumerator(); }
    }

    /// <summary>
    /// A table: its rows one under another.
    /// </summary>
    public class XRTable : XRControl
    {
        public XRTable() { Rows = new XRTableRowCollection(this); }

        public XRTableRowCollection Rows { get; private set; }

        public void BeginInit() { }
        public void EndInit() { Arrange(); }

        /// <summary>
        /// Puts a row of as many cells, of the same widths, under baseRow and returns it.
        /// </summary>
        public XRTableRow InsertRowBelow(XRTableRow baseRow)
        {
            XRTableRow row = new XRTableRow { Height = baseRow.Height };
            foreach (XRControl cell in baseRow.Controls)
                row.Controls.Add(new XRTableCell { Width = cell.Width });
            Controls.Insert(Controls.IndexOf(baseRow) + 1, row);
            Height += row.Height;
            Arrange();
            return row;
        }

        internal void Arrange()
        {
            int y = 0;
            foreach (XRControl row in Controls)
            {
                row.Left = 0;
                row.Top = y;
                row.Width = Width;
                XRTableRow r = row as XRTableRow;
                if (r != null) r.Arrange();
                y += row.Height;
            }
        }

        public override void PerformLayout()
        {
            Arrange();
        }
    }

    /// <summary>
    /// Rich text: printed as the text of its RTF.
    /// </summary>
    public class XRRichText : XRLabel
    {
        private string rtf;

        public string Rtf
        {
            get { return rtf ?? ""; }
            set { rtf = value; base.Text = PlainText(value); }
        }

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; rtf = null; }
        }

        internal static string PlainText(string rtf)
        {
            if (string.IsNullOrEmpty(rtf) || !rtf.TrimStart().StartsWith("{\\rtf")) return rtf ?? "";
            try
            {
                using (RichTextBox box = new RichTextBox())
                {
                    box.Rtf = rtf;
                    return box.Text;
                }
            }
            catch (ArgumentException)
            {
                return rtf;
            }
        }

        protected override VisualBrick CreateBrick(VisualBrick[] childrenBricks)
        {
            return new RichTextBrick(this);
        }

        protected override void PutStateToBrick(VisualBrick brick)
        {
            base.PutStateToBrick(brick);
            RichTextBrick rich = brick as RichTextBrick;
            if (rich != null) rich.RtfText = Rtf;
        }
    }

    public class XRShape : XRControl
    {
        public DevExpress.XtraPrinting.Shape.ShapeBase Shape { get; set; } = new DevExpress.XtraPrinting.Shape.ShapeRectangle();
        public Color FillColor { get; set; } = Color.Transparent;
        public int LineWidth { get; set; } = 1;

        protected override VisualBrick CreateBrick(VisualBrick[] childrenBricks)
        {
            return new ShapeBrick(this);
        }

        protected override void PutStateToBrick(VisualBrick brick)
        {
            base.PutStateToBrick(brick);
            ShapeBrick shape = brick as ShapeBrick;
            if (shape != null) shape.Shape = Shape;
        }
    }

    public class XRPanel : XRControl
    {
    }

    public class XRPageInfo : XRLabel
    {
        public PageInfo PageInfo { get; set; } = PageInfo.NumberOfTotal;
        public string Format { get; set; }
        public int StartPageNumber { get; set; } = 1;
    }

    public class XRCheckBox : XRControl
    {
        public bool Checked { get; set; }
        /// <summary>
        /// Indeterminate is not kept: setting it unchecks the box, and the getter gives only
        /// Checked or Unchecked. DevExpress keeps all three states.
        /// </summary>
        public CheckState CheckState { get { return Checked ? CheckState.Checked : CheckState.Unchecked; } set { Checked = value == CheckState.Checked; } }

        protected override VisualBrick CreateBrick(VisualBrick[] childrenBricks)
        {
            return new CheckBoxBrick(this);
        }

        protected override void PutStateToBrick(VisualBrick brick)
        {
            base.PutStateToBrick(brick);
            ((CheckBoxBrick)brick).Checked = Checked;
            brick.Value = Checked;
        }
    }

    public class XRPictureBox : XRControl
    {
        public Image Image { get; set; }
        /// <summary>
        /// PutStateToBrick below hands the brick only Image, not ImageUrl or Sizing. DevExpress
        /// loads the picture from ImageUrl and sizes it by Sizing.
        /// </summary>
        public string ImageUrl { get; set; }
        public ImageSizeMode Sizing { get; set; }

        protected override VisualBrick CreateBrick(VisualBrick[] childrenBricks)
        {
            return new ImageBrick(this);
        }

        protected override void PutStateToBrick(VisualBrick brick)
        {
            base.PutStateToBrick(brick);
            brick.Text = "";
            ((ImageBrick)brick).Image = Image;
        }
    }

    /// <summary>
    /// No CreateBrick override, so it prints through the base plain VisualBrick. DevExpress draws a
    /// line.
    /// </summary>
    public class XRLine : XRControl
    {
        public int LineWidth { get; set; } = 1;
    }

    /// <summary>
    /// A chart: printed as its series' names.
    /// </summary>
    public class XRChart : XRControl
    {
        public DevExpress.XtraCharts.SeriesCollection Series { get; } = new DevExpress.XtraCharts.SeriesCollection();
        public object DataSource { get; set; }

        protected override void PutStateToBrick(VisualBrick brick)
        {
            base.PutStateToBrick(brick);
            brick.Text = string.Join(", ", Series.Select(s => s.Name).ToArray());
        }
    }

    /// <summary>
    /// A report printed inside another: its pages' bricks take the subreport's place.
    /// </summary>
    public class XRSubreport : XRControl
    {
        public XtraReport ReportSource { get; set; }
        public string ReportSourceUrl { get; set; }

        internal override bool PrintsChildren { get { return false; } }
    }

    public class GroupField
    {
        public GroupField() { }
        public GroupField(string fieldName) : this(fieldName, XRColumnSortOrder.Ascending) { }
        public GroupField(string fieldName, XRColumnSortOrder sortOrder) { FieldName = fieldName; SortOrder = sortOrder; }
        public string FieldName { get; set; }
        public XRColumnSortOrder SortOrder { get; set; }
    }

    public class GroupFieldCollection : List<GroupField>
    {
        public void AddRange(GroupField[] fields) { base.AddRange(fields); }
    }

    /// <summary>
    /// A band of a report: its controls print together, at the band's place in the report.
    /// </summary>
    public class Band : XRControl
    {
        public Band() { Width = 0; Height = 100; }

        public virtual BandKind BandKind { get { return BandKind.Detail; } }
        public bool PageBreak { get; set; }

        [Browsable(false)]
        public Band ParentBand { get { return Parent as Band; } }
    }

    public class DetailBand : Band
    {
        public override BandKind BandKind { get { return BandKind.Detail; } }
        public GroupFieldCollection SortFields { get; } = new GroupFieldCollection();
        public bool KeepTogetherWithDetailReports { get; set; }
    }

    public class PageHeaderBand : Band { public override BandKind BandKind { get { return BandKind.PageHeader; } } }
    public class PageFooterBand : Band { public override BandKind BandKind { get { return BandKind.PageFooter; } } }
    public class ReportHeaderBand : Band { public override BandKind BandKind { get { return BandKind.ReportHeader; } } }
    public class ReportFooterBand : Band { public override BandKind BandKind { get { return BandKind.ReportFooter; } } }
    public class TopMarginBand : Band { public override BandKind BandKind { get { return BandKind.TopMargin; } } }
    public class BottomMarginBand : Band { public override BandKind BandKind { get { return BandKind.BottomMargin; } } }

    public class GroupBand : Band
    {
        public int Level { get; set; }
    }

    public class GroupHeaderBand : GroupBand
    {
        public override BandKind BandKind { get { return BandKind.GroupHeader; } }
        public GroupFieldCollection GroupFields { get; } = new GroupFieldCollection();
    }

    public class GroupFooterBand : GroupBand
    {
        public override BandKind BandKind { get { return BandKind.GroupFooter; } }
    }

    public class BandCollection : CollectionBase
    {
        private readonly XtraReportBase owner;
        internal BandCollection(XtraReportBase owner) { this.owner = owner; }

        public int Add(Band band) { return List.Add(band); }
        public void AddRange(Band[] bands) { foreach (Band b in bands) Add(b); }
        public void Remove(Band band) { List.Remove(band); }
        public bool Contains(Band band) { return List.Contains(band); }
        public Band this[int index] { get { return (Band)List[index]; } }
        public Band this[string name] { get { foreach (Band b in List) if (b.Name == name) return b; return null; } }
        public Band this[BandKind kind] { get { foreach (Band b in List) if (b.BandKind == kind) return b; return null; } }
        public Band GetBandByType(Type type) { foreach (Band b in List) if (type.IsInstanceOfType(b)) return b; return null; }

        /// <summary>
        /// The bands in the order they print: by kind, and group bands by level.
        /// </summary>
        public Band[] GetSortedBands()
        {
            return List.Cast<Band>().OrderBy(b => (int)b.BandKind)
                .ThenBy(b => b is GroupHeaderBand ? -((GroupBand)b).Level : b is GroupFooterBand ? ((GroupBand)b).Level : 0).ToArray();
        }

        protected override void OnInsertComplete(int index, object value)
        {
            owner.Controls.Add((XRControl)value);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            owner.Controls.Remove((XRControl)value);
        }
    }

    /// <summary>
    /// Makes the bands a report adds by kind.
    /// </summary>
    public class BandFactory
    {
        public virtual Band CreateInstance(BandKind bandKind)
        {
            switch (bandKind)
            {
                case BandKind.TopMargin: return new TopMarginBand();
                case BandKind.BottomMargin: return new BottomMarginBand();
                case BandKind.ReportHeader: return new ReportHeaderBand();
                case BandKind.ReportFooter: return new ReportFooterBand();
                case BandKind.PageHeader: return new PageHeaderBand();
                case BandKind.PageFooter: return new PageFooterBand();
                case BandKind.GroupHeader: return new GroupHeaderBand();
                case BandKind.GroupFooter: return new GroupFooterBand();
                case BandKind.DetailReport: return new DetailReportBand();
                default: return new DetailBand();
            }
        }
    }

    /// <summary>
    /// A report or a detail report: bands printed for each row of its data.
    /// </summary>
    public class XtraReportBase : Band
    {
        private static BandFactory bandFactory = new BandFactory();
        internal DataRowView currentRow;
        internal object currentItem;

        public XtraReportBase()
        {
            Bands = new BandCollection(this);
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BandCollection Bands { get; private set; }
        public virtual object DataSource { get; set; }
        public string DataMember { get; set; }
        /// <summary>
        /// Rows below reads neither DataAdapter nor FilterString, so RowCount counts every row of
        /// the data as given. DevExpress fills the data through DataAdapter and filters the rows by
        /// FilterString.
        /// </summary>
        public object DataAdapter { get; set; }
        public string FilterString { get; set; }

        /// <summary>
        /// Adds a band of the kind, made by the report's band factory.
        /// </summary>
        public Band CreateBand(BandKind kind)
        {
            FieldInfo field = typeof(XtraReportBase).GetField("bandFactory", BindingFlags.Static | BindingFlags.NonPublic);
            BandFactory factory = (field == null ? null : field.GetValue(this) as BandFactory) ?? bandFactory;
            Band band = factory.CreateInstance(kind);
            band.Name = kind.ToString();
            Bands.Add(band);
            return band;
        }

        /// <summary>
        /// The rows of the data: a DataSet's member table, a table, a view or a list.
        /// </summary>
        internal IList Rows
        {
            get
            {
                object source = DataSource ?? (Report != this && Report != null ? Report.DataSource : null);
                if (this is DetailReportBand && DataSource == null && ParentReport != null)
                    return ((DetailReportBand)this).ChildRows();
                return ListOf(source, DataMember);
            }
        }

        internal XtraReportBase ParentReport
        {
            get
            {
                for (XRControl c = Parent; c != null; c = c.Parent) if (c is XtraReportBase) return (XtraReportBase)c;
                return null;
            }
        }

        internal static IList ListOf(object source, string member)
        {
            if (source is DataSet)
            {
                DataSet set = (DataSet)source;
                string table = string.IsNullOrEmpty(member) ? null : member.Split('.')[0];
                DataTable t = table != null && set.Tables.Contains(table) ? set.Tables[table] : set.Tables.Count > 0 ? set.Tables[0] : null;
                return t == null ? new ArrayList() : (IList)new DataView(t);
            }
            if (source is DataTable) return new DataView((DataTable)source);
            if (source is DataView) return (DataView)source;
            if (source is IListSource) return ((IListSource)source).GetList();
            if (source is IList) return (IList)source;
            return new ArrayList();
        }

        /// <summary>
        /// The current row's value of a column, by its name or its "Member.Column" path.
        /// </summary>
        public object GetCurrentColumnValue(string columnName)
        {
            if (string.IsNullOrEmpty(columnName)) return null;
            if (currentRow != null)
            {
                DataTable table = currentRow.Row.Table;
                if (table.Columns.Contains(columnName)) return currentRow[columnName];
                int dot = columnName.LastIndexOf('.');
                if (dot >= 0 && table.Columns.Contains(columnName.Substring(dot + 1))) return currentRow[columnName.Substring(dot + 1)];
            }
            else if (currentItem != null)
            {
                PropertyDescriptor p = TypeDescriptor.GetProperties(currentItem).Find(columnName, true);
                if (p != null) return p.GetValue(currentItem);
            }
            XtraReportBase parentReport = ParentReport;
            return parentReport == null ? null : parentReport.GetCurrentColumnValue(columnName);
        }

        public object GetCurrentRow() { return (object)currentRow ?? currentItem; }
        public int CurrentRowIndex { get; internal set; }
        public int RowCount { get { return Rows.Count; } }
    }

    /// <summary>
    /// A report inside a report, printed for the rows of a data member under each parent row.
    /// </summary>
    public class DetailReportBand : XtraReportBase
    {
        public override BandKind BandKind { get { return BandKind.DetailReport; } }
        public int Level { get; set; }

        /// <summary>
        /// The child rows of the parent's current row through the relation named by DataMember
        /// ("Parent.Relation"), or all the member table's rows.
        /// </summary>
        internal IList ChildRows()
        {
            XtraReportBase parent = ParentReport;
            object source = RootReport == null ? null : RootReport.DataSource;
            string member = DataMember ?? "";
            if (parent.currentRow != null && member.Contains("."))
            {
                string relation = member.Substring(member.LastIndexOf('.') + 1);
                DataTable table = parent.currentRow.Row.Table;
                if (table.ChildRelations.Contains(relation))
                    return parent.currentRow.CreateChildView(relation);
            }
            return ListOf(source, member);
        }
    }

    public class XtraReportWatermark
    {
        public string Text { get; set; }
        public Font Font { get; set; }
        public byte TextTransparency { get; set; }
        public byte ImageTransparency { get; set; }
        public DevExpress.XtraPrinting.Drawing.ImageViewMode ImageViewMode { get; set; }
        public Image Image { get; set; }
    }
}

// Stand-in for DevExpress XtraReports' report class, which can't be had here: own code written from
// this project's callers. It prints (a plain renderer of bands and controls into pages of bricks),
// previews, exports, runs the controls' event scripts, and saves and loads its layout in this
// stand-in's own plain XML.
using System;
using System.CodeDom.Compiler;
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

namespace DevExpress.XtraReports.UI
{
    public class XtraReport : XtraReportBase, ISupportInitialize
    {
        private PrintingSystem printingSystem;
        private Assembly scriptAssembly;
        private string scriptAssemblySource;

        public event DevExpress.XtraReports.UserDesigner.DesignerLoadedEventHandler DesignerLoaded;
        public event EventHandler<SaveComponentsEventArgs> SaveComponents;

        public XtraReport()
        {
            Font = new Font("Times New Roman", 9.75f);
            ForeColor = Color.Black;
            BackColor = Color.Transparent;
            Width = 650;
        }

        #region Properties
        public ReportUnit ReportUnit { get; set; }
        public int PageWidth { get; set; } = 850;
        public int PageHeight { get; set; } = 1100;
        public Margins Margins { get; set; } = new Margins(100, 100, 100, 100);
        /// <summary>
        /// Landscape and PaperKind are only stored here, and pages are laid out from PageWidth and
        /// PageHeight exactly as set. In the library, Landscape turns the page and PaperKind sets
        /// the page size.
        /// </summary>
        public bool Landscape { get; set; }
        public PaperKind PaperKind { get; set; } = PaperKind.Letter;
        public string Version { get; set; }
        public ScriptLanguage ScriptLanguage { get; set; }
        public string ScriptsSource { get; set; }
        public string[] ScriptReferences { get; set; }
        public string DisplayName { get; set; }
        public bool ShowPreviewMarginLines { get; set; }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public XtraReportWatermark Watermark { get; } = new XtraReportWatermark();
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DevExpress.XtraPrinting.Preview.PrintPreviewFormEx PreviewForm { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PrintingSystem PrintingSystem
        {
            get { if (printingSystem == null) printingSystem = new PrintingSystem(); return printingSystem; }
            set { printingSystem = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int PageCount { get { return PrintingSystem.Pages.Count; } }

        /// <summary>
        /// BeginInit and EndInit do nothing in this stub, so setting properties between them has no
        /// deferred effect. In the library, the report uses this pair to hold back layout and
        /// initialization work until EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>
        /// Report units in hundredths of an inch, the unit of printed pages.
        /// </summary>
        internal float Scale { get { return ReportUnit == ReportUnit.TenthsOfAMillimeter ? 100f / 254f : 1f; } }
        #endregion

        #region Designer
        internal void OnDesignerLoaded(DevExpress.XtraReports.UserDesigner.DesignerLoadedEventArgs e)
        {
            if (DesignerLoaded != null) DesignerLoaded(this, e);
        }

        public void ShowDesigner()
        {
            var form = new DevExpress.XtraReports.UserDesigner.XRDesignFormEx();
            form.OpenReport(this);
            form.Show();
        }

        public void ShowDesignerDialog()
        {
            using (var form = new DevExpress.XtraReports.UserDesigner.XRDesignFormEx())
            {
                form.OpenReport(this);
                form.ShowDialog();
            }
        }
        #endregion

        #region Printing
        /// <summary>
        /// Lays the report out into the printing system's pages.
        /// </summary>
        public void CreateDocument()
        {
            PrintingSystem.ClearContent();
            if (!RaiseBeforePrint()) return;
            RaiseBeforeReportPrint();
            new DocumentBuilder(this, PrintingSystem).Build();
            RaiseAfterReportPrint();
            RaiseAfterPrint();
            PrintingSystem.OnAfterBuildPages();
        }

        public void ShowPreview()
        {
            CreateDocument();
            // The printing system's own preview, wherever the program has put it.
            var form = PrintingSystem.PreviewFormEx;
            form.Text = DisplayName ?? Name ?? "Preview";
            form.ShowPages();
            PreviewForm = form;
            form.Show();
        }

        public void ShowPreviewDialog()
        {
            CreateDocument();
            using (var form = new DevExpress.XtraPrinting.Preview.PrintPreviewFormEx { PrintingSystem = PrintingSystem })
            {
                PreviewForm = form;
                form.ShowDialog();
            }
        }

        public void Print()
        {
            CreateDocument();
            PrintingSystem.Print(null);
        }

        public DialogResult PrintDialog()
        {
            using (PrintDialog dialog = new PrintDialog())
            {
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    CreateDocument();
                    PrintingSystem.Print(dialog.PrinterSettings);
                }
                return result;
            }
        }
        #endregion

        #region Export
        private static void Write(Stream stream, string text, Encoding encoding)
        {
            byte[] bytes = encoding.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        public void ExportToHtml(Stream stream, HtmlExportOptions options)
        {
            CreateDocument();
            Write(stream, PageExporter.ToHtml(PrintingSystem.Pages, options), Encoding.UTF8);
        }

        public void ExportToHtml(string path)
        {
            using (FileStream f = File.Create(path)) ExportToHtml(f, new HtmlExportOptions());
        }

        public void ExportToMht(Stream stream, MhtExportOptions options)
        {
            CreateDocument();
            Write(stream, PageExporter.ToMht(PrintingSystem.Pages, options), Encoding.UTF8);
        }

        public void ExportToPdf(Stream stream, PdfExportOptions options)
        {
            CreateDocument();
            byte[] pdf = PageExporter.ToPdf(PrintingSystem.Pages, options);
            stream.Write(pdf, 0, pdf.Length);
            stream.Flush();
        }

        public void ExportToPdf(string path)
        {
            using (FileStream f = File.Create(path)) ExportToPdf(f, new PdfExportOptions());
        }

        public void ExportToXls(Stream stream, XlsExportOptions options)
        {
            CreateDocument();
            // The XLS export is written as UTF-8 text built from a string, whereas the library
            // writes a binary Excel workbook.
            Write(stream, PageExporter.ToXls(PrintingSystem.Pages, options), Encoding.UTF8);
        }

        public void ExportToRtf(Stream stream, RtfExportOptions options)
        {
            CreateDocument();
            // The options argument is ignored, and the RTF text is always written as ASCII. The
            // library's RTF export applies the settings passed in its options.
            Write(stream, PageExporter.ToRtf(PrintingSystem.Pages), Encoding.ASCII);
        }

        public void ExportToText(Stream stream, TextExportOptions options)
        {
            CreateDocument();
            Write(stream, PageExporter.ToText(PrintingSystem.Pages, options), options.Encoding ?? Encoding.UTF8);
        }
        #endregion

        #region Scripts
        /// <summary>
        /// Runs an event script of a control: the report's ScriptsSource and the controls' scripts
        /// are compiled together once, and the method the script declares is called.
        /// </summary>
        internal void RunScript(XRControl control, string script, EventArgs e)
        {
            System.Text.RegularExpressions.Match name = System.Text.RegularExpressions.Regex.Match(script, @"void\s+(\w+)\s*\(");
            if (!name.Success) return;
            Assembly assembly = CompileScripts();
            if (assembly == null) return;
            Type type = assembly.GetType("XtraReportScripts");
            MethodInfo method = type == null ? null : type.GetMethod(name.Groups[1].Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            object instance = Activator.CreateInstance(type);
            FieldInfo report = type.GetField("report");
            if (report != null) report.SetValue(instance, this);
            method.Invoke(instance, new object[] { control, e });
        }

        private Assembly CompileScripts()
        {
            StringBuilder source = new StringBuilder();
            source.Append("public class XtraReportScripts {\r\npublic DevExpress.XtraReports.UI.XtraReport report;\r\n");
            source.Append(ScriptsSource ?? "").Append("\r\n");
            foreach (XRControl c in new XRControl[] { this }.Concat(AllControls()))
                foreach (var pair in c.Scripts.All)
                    if (!string.IsNullOrEmpty(pair.Value)) source.Append(pair.Value).Append("\r\n");
            source.Append("}\r\n");
            string text = source.ToString();
            if (text == scriptAssemblySource) return scriptAssembly;
            scriptAssemblySource = text;
            scriptAssembly = null;
            using (CodeDomProvider provider = CodeDomProvider.CreateProvider(ScriptLanguage == ScriptLanguage.VisualBasic ? "VisualBasic" : "CSharp"))
            {
                CompilerParameters parameters = new CompilerParameters { GenerateInMemory = true };
                parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Data.dll", "System.Drawing.dll", "System.Windows.Forms.dll", "System.Xml.dll", typeof(XtraReport).Assembly.Location });
                foreach (string reference in ScriptReferences ?? new string[0])
                    if (!string.IsNullOrEmpty(reference) && !parameters.ReferencedAssemblies.Contains(reference) && (File.Exists(reference) || !reference.Contains(Path.DirectorySeparatorChar.ToString())))
                        parameters.ReferencedAssemblies.Add(reference);
                CompilerResults results = provider.CompileAssemblyFromSource(parameters, text);
                if (!results.Errors.HasErrors) scriptAssembly = results.CompiledAssembly;
                else ScriptErrors = results.Errors.Cast<CompilerError>().Where(er => !er.IsWarning).Select(er => er.ToString()).ToArray();
            }
            return scriptAssembly;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string[] ScriptErrors { get; private set; }
        #endregion

        #region Layout
        private const string LayoutHeader = "/// Report layout of the DevExpress stand-in";

        public static XtraReport FromFile(string path, bool loadState)
        {
            using (FileStream f = File.OpenRead(path)) return FromStream(f, loadState);
        }

        /// <summary>
        /// The loadState argument is ignored. The report's type comes from the layout's Type
        /// attribute when that type is loaded and derives from XtraReport; otherwise it is a plain
        /// XtraReport, and the same text is then read again by LoadLayout.
        /// </summary>
        public static XtraReport FromStream(Stream stream, bool loadState)
        {
            string text = new StreamReader(stream).ReadToEnd();
            XmlDocument doc = LayoutDocument(text);
            Type type = doc == null ? null : LayoutSerializer.FindType(doc.DocumentElement.GetAttribute("Type"));
            XtraReport report = type != null && typeof(XtraReport).IsAssignableFrom(type) ? (XtraReport)Activator.CreateInstance(type) : new XtraReport();
            report.LoadLayout(new MemoryStream(Encoding.UTF8.GetBytes(text)));
            return report;
        }

        private static XmlDocument LayoutDocument(string text)
        {
            StringBuilder xml = new StringBuilder();
            foreach (string line in text.Split('\n'))
                if (!line.TrimStart().StartsWith("///")) xml.Append(line).Append('\n');
            // A layout, like code, may open with block comments before the report itself.
            string body = xml.ToString().Trim();
            while (body.StartsWith("/*") && body.IndexOf("*/") > 0)
                body = body.Substring(body.IndexOf("*/") + 2).Trim();
            if (body.Length == 0) return null;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(body);
            return doc;
        }

        public void LoadLayout(string path)
        {
            using (FileStream f = File.OpenRead(path)) LoadLayout(f);
        }

        /// <summary>
        /// Replaces the report's bands, controls and settings with those of the layout.
        /// </summary>
        public void LoadLayout(Stream stream)
        {
            XmlDocument doc = LayoutDocument(new StreamReader(stream).ReadToEnd());
            if (doc == null) return;
            foreach (Band band in Bands.Cast<Band>().ToArray()) Bands.Remove(band);
            foreach (XRControl c in Controls.Cast<XRControl>().ToArray()) Controls.Remove(c);
            scriptAssemblySource = null;
            LayoutSerializer.Read(doc.DocumentElement, this);
        }

        public void SaveLayout(string path)
        {
            using (FileStream f = File.Create(path)) SaveLayout(f);
        }

        /// <summary>
        /// The layout written here is this stub's own XML under a header line, which the library's
        /// loader does not read. The SaveComponents handlers get the list of components, but
        /// nothing they add to it is written.
        /// </summary>
        public void SaveLayout(Stream stream)
        {
            ArrayList components = new ArrayList();
            if (DataSource != null) components.Add(DataSource);
            if (DataAdapter != null) components.Add(DataAdapter);
            if (SaveComponents != null) SaveComponents(this, new SaveComponentsEventArgs(components));
            StringWriter text = new StringWriter();
            text.Write(LayoutHeader + "\r\n");
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
            using (XmlWriter writer = XmlWriter.Create(text, settings)) LayoutSerializer.Write(writer, this);
            StreamWriter w = new StreamWriter(stream, new UTF8Encoding(false));
            w.Write(text.ToString());
            w.Flush();
        }
        #endregion
    }

    /// <summary>
    /// Writes and reads report layouts: a Control element for each control, with its type, its
    /// settable properties, bindings, scripts and children.
    /// </summary>
    internal static class LayoutSerializer
    {
        private static readonly string[] Skipped = { "Parent", "Tag", "DataSource", "DataAdapter", "PrintingSystem", "PreviewForm", "Site", "Report", "RootReport", "Band", "Location", "Size", "Bounds", "LocationF", "SizeF" };

        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Type type = Type.GetType(name, false);
            if (type != null) return type;
            string full = name.Split(',')[0].Trim();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = a.GetType(full, false);
                if (type != null) return type;
            }
            return null;
        }

        private static IEnumerable<PropertyInfo> Settable(Type type)
        {
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!p.CanRead || !p.CanWrite || p.GetIndexParameters().Length > 0 || Skipped.Contains(p.Name)) continue;
                DesignerSerializationVisibilityAttribute v = (DesignerSerializationVisibilityAttribute)Attribute.GetCustomAttribute(p, typeof(DesignerSerializationVisibilityAttribute));
                if (v != null && v.Visibility == DesignerSerializationVisibility.Hidden) continue;
                yield return p;
            }
        }

        private static string ToText(object value, Type type)
        {
            if (value == null) return null;
            if (value is string) return (string)value;
            if (value is byte[]) return Convert.ToBase64String((byte[])value);
            if (value is string[]) return string.Join("|", (string[])value);
            if (value is PaddingInfo) return value.ToString();
            if (value is Margins) { Margins m = (Margins)value; return string.Format("{0},{1},{2},{3}", m.Left, m.Right, m.Top, m.Bottom); }
            if (value is Image)
            {
                MemoryStream ms = new MemoryStream();
                ((Image)value).Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return Convert.ToBase64String(ms.ToArray());
            }
            if (value is DevExpress.XtraPrinting.Shape.ShapeBase) return value.GetType().FullName;
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            if (converter != null && converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string)))
                return converter.ConvertToInvariantString(value);
            return null;
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type == typeof(byte[])) return Convert.FromBase64String(text);
            if (type == typeof(string[])) return text.Length == 0 ? new string[0] : text.Split('|');
            if (type == typeof(PaddingInfo)) return PaddingInfo.Parse(text);
            if (type == typeof(Margins)) { int[] m = text.Split(',').Select(int.Parse).ToArray(); return new Margins(m[0], m[1], m[2], m[3]); }
            if (typeof(Image).IsAssignableFrom(type)) return Image.FromStream(new MemoryStream(Convert.FromBase64String(text)));
            if (typeof(DevExpress.XtraPrinting.Shape.ShapeBase).IsAssignableFrom(type)) return Activator.CreateInstance(FindType(text) ?? typeof(DevExpress.XtraPrinting.Shape.ShapeRectangle));
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }

        private static void WriteProperties(XmlWriter w, object target)
        {
            foreach (PropertyInfo p in Settable(target.GetType()))
            {
                object value;
                try { value = p.GetValue(target, null); }
                catch (TargetInvocationException) { continue; }
                string text = ToText(value, p.PropertyType);
                if (text != null) w.WriteAttributeString(p.Name, text);
            }
        }

        private static void ReadProperties(XmlElement e, object target)
        {
            foreach (XmlAttribute a in e.Attributes)
            {
                if (a.Name == "Type") continue;
                PropertyInfo p = target.GetType().GetProperty(a.Name, BindingFlags.Instance | BindingFlags.Public);
                if (p == null || !p.CanWrite) continue;
                try { p.SetValue(target, FromText(a.Value, p.PropertyType), null); }
                catch (Exception) { }
            }
        }

        internal static void Write(XmlWriter w, XRControl control)
        {
            w.WriteStartElement(control is XtraReport ? "Report" : "Control");
            w.WriteAttributeString("Type", control.GetType().FullName + ", " + control.GetType().Assembly.GetName().Name);
            WriteProperties(w, control);
            XtraReport report = control as XtraReport;
            if (report != null && !string.IsNullOrEmpty(report.ScriptsSource))
                w.WriteElementString("ScriptsSource", report.ScriptsSource);
            XRLabel label = control as XRLabel;
            if (label != null && label.Summary.Running != SummaryRunning.None)
            {
                w.WriteStartElement("Summary");
                WriteProperties(w, label.Summary);
                w.WriteEndElement();
            }
            foreach (XRBinding b in control.DataBindings)
            {
                w.WriteStartElement("Binding");
                w.WriteAttributeString("PropertyName", b.PropertyName);
                w.WriteAttributeString("DataMember", b.DataMember ?? "");
                if (b.FormatString != null) w.WriteAttributeString("FormatString", b.FormatString);
                w.WriteEndElement();
            }
            foreach (var script in control.Scripts.All)
                if (!string.IsNullOrEmpty(script.Value)) w.WriteElementString(script.Key, script.Value);
            GroupFieldCollection fields = control is GroupHeaderBand ? ((GroupHeaderBand)control).GroupFields : control is DetailBand ? ((DetailBand)control).SortFields : null;
            if (fields != null)
                foreach (GroupField f in fields)
                {
                    w.WriteStartElement("GroupField");
                    w.WriteAttributeString("FieldName", f.FieldName);
                    w.WriteAttributeString("SortOrder", f.SortOrder.ToString());
                    w.WriteEndElement();
                }
            XRSubreport sub = control as XRSubreport;
            if (sub != null && sub.ReportSource != null)
            {
                w.WriteStartElement("ReportSource");
                Write(w, sub.ReportSource);
                w.WriteEndElement();
            }
            foreach (XRControl child in control.Controls) Write(w, child);
            w.WriteEndElement();
        }

        internal static void Read(XmlElement e, XRControl control)
        {
            ReadProperties(e, control);
            foreach (XmlNode node in e.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child == null) continue;
                switch (child.Name)
                {
                    case "ScriptsSource": ((XtraReport)control).ScriptsSource = child.InnerText; break;
                    case "Summary": ReadProperties(child, ((XRLabel)control).Summary); break;
                    case "Binding":
                        control.DataBindings.Add(new XRBinding(child.GetAttribute("PropertyName"), null, child.GetAttribute("DataMember"),
                            child.HasAttribute("FormatString") ? child.GetAttribute("FormatString") : ""));
                        break;
                    case "OnBeforePrint": control.Scripts.OnBeforePrint = child.InnerText; break;
                    case "OnAfterPrint": control.Scripts.OnAfterPrint = child.InnerText; break;
                    case "OnPrintOnPage": control.Scripts.OnPrintOnPage = child.InnerText; break;
                    case "OnTextChanged": control.Scripts.OnTextChanged = child.InnerText; break;
                    case "GroupField":
                        GroupField field = new GroupField(child.GetAttribute("FieldName"), (XRColumnSortOrder)Enum.Parse(typeof(XRColumnSortOrder), child.GetAttribute("SortOrder")));
                        if (control is GroupHeaderBand) ((GroupHeaderBand)control).GroupFields.Add(field);
                        else if (control is DetailBand) ((DetailBand)control).SortFields.Add(field);
                        break;
                    case "ReportSource":
                        XmlElement source = child.FirstChild as XmlElement;
                        Type sourceType = source == null ? null : FindType(source.GetAttribute("Type"));
                        XtraReport sub = sourceType != null && typeof(XtraReport).IsAssignableFrom(sourceType) ? (XtraReport)Activator.CreateInstance(sourceType) : new XtraReport();
                        if (source != null) Read(source, sub);
                        ((XRSubreport)control).ReportSource = sub;
                        break;
                    case "Control":
                        Type type = FindType(child.GetAttribute("Type")) ?? typeof(XRLabel);
                        XRControl c = (XRControl)Activator.CreateInstance(type);
                        if (c is Band && control is XtraReportBase) ((XtraReportBase)control).Bands.Add((Band)c);
                        else control.Controls.Add(c);
                        Read(child, c);
                        break;
                }
            }
            XRTable table = control as XRTable;
            if (table != null) table.PerformLayout();
        }
    }

    /// <summary>
    /// Prints a report into pages: headers, then each row's group headers, detail and detail
    /// reports, group footers, then the report footer; page headers and footers on every page.
    /// </summary>
    internal class DocumentBuilder
    {
        private readonly XtraReport report;
        private readonly PrintingSystem ps;
        private readonly float scale;
        private readonly float pageTop, pageBottom, left;
        private Page page;
        private float y;
        private int pageRowStart;
        private readonly List<KeyValuePair<VisualBrick, XRPageInfo>> pageInfos = new List<KeyValuePair<VisualBrick, XRPageInfo>>();
        private readonly Dictionary<VisualBrick, int> brickPages = new Dictionary<VisualBrick, int>();
        private readonly XRDataContext context = new XRDataContext();
        private IList rows;
        private int rowIndex;
        private readonly Dictionary<GroupHeaderBand, int> groupStart = new Dictionary<GroupHeaderBand, int>();
        private readonly Graphics measure = Graphics.FromImage(new Bitmap(1, 1));

        public DocumentBuilder(XtraReport report, PrintingSystem ps)
        {
            this.report = report;
            this.ps = ps;
            scale = report.Scale;
            pageTop = report.Margins.Top * scale;
            pageBottom = (report.PageHeight - report.Margins.Bottom) * scale;
            left = report.Margins.Left * scale;
        }

        private Band BandOf(XtraReportBase r, BandKind kind)
        {
            return r.Bands[kind];
        }

        public void Build()
        {
            // Bound values and summaries print through the controls' texts; the designed texts
            // come back once the pages are built.
            Dictionary<XRControl, string> designed = report.AllControls().ToDictionary(c => c, c => c.Text);
            NewPage();
            PrintReport(report, true);
            FinishPage();
            foreach (var pair in designed) pair.Key.Text = pair.Value;
            measure.Dispose();
            int total = ps.Pages.Count;
            foreach (var pair in pageInfos)
            {
                int number = brickPages[pair.Key] + pair.Value.StartPageNumber;
                string format = string.IsNullOrEmpty(pair.Value.Format) ? (pair.Value.PageInfo == PageInfo.NumberOfTotal ? "Page {0} of {1}" : "{0}") : pair.Value.Format;
                pair.Key.Text = pair.Value.PageInfo == PageInfo.DateTime ? string.Format(format, DateTime.Now)
                    : pair.Value.PageInfo == PageInfo.UserName ? Environment.UserName
                    : string.Format(format, number, total + pair.Value.StartPageNumber - 1);
            }
        }

        private void NewPage()
        {
            // Every page gets the report's PageWidth and PageHeight multiplied by Scale, with no
            // swap for Landscape and no size taken from PaperKind.
            page = new Page(new SizeF(report.PageWidth * scale, report.PageHeight * scale));
            ps.Pages.Add(page);
            y = pageTop;
            pageRowStart = rowIndex;
            Band header = BandOf(report, BandKind.PageHeader);
            if (header != null && !(ps.Pages.Count == 1 && false)) PrintBand(header);
        }

        private float FooterHeight
        {
            get { Band footer = BandOf(report, BandKind.PageFooter); return footer == null || !footer.Visible ? 0 : footer.Height * scale; }
        }

        private void FinishPage()
        {
            Band footer = BandOf(report, BandKind.PageFooter);
            if (footer != null)
            {
                y = pageBottom - FooterHeight;
                PrintBand(footer, true);
            }
        }

        private void PrintReport(XtraReportBase r, bool root)
        {
            IList list = r.Rows;
            bool noData = root && r.DataSource == null;
            List<GroupHeaderBand> groups = r.Bands.Cast<Band>().OfType<GroupHeaderBand>().OrderBy(g => -g.Level).ToList();
            List<GroupFooterBand> footers = r.Bands.Cast<Band>().OfType<GroupFooterBand>().OrderBy(g => g.Level).ToList();
            DataView view = list as DataView;
            DetailBand detail = BandOf(r, BandKind.Detail) as DetailBand;
            if (view != null)
            {
                var sort = groups.SelectMany(g => g.GroupFields).Concat(detail == null ? new GroupField[0] : detail.SortFields.ToArray())
                    .Where(f => f.SortOrder != XRColumnSortOrder.None && view.Table.Columns.Contains(f.FieldName))
                    .Select(f => "[" + f.FieldName + "]" + (f.SortOrder == XRColumnSortOrder.Descending ? " DESC" : "")).ToArray();
                if (sort.Length > 0) { view = new DataView(view.Table, view.RowFilter, string.Join(",", sort), view.RowStateFilter); list = view; }
            }
            IList saved = rows;
            int savedIndex = rowIndex;
            rows = list;

            if (root) PrintBand(BandOf(r, BandKind.ReportHeader));
            int count = noData ? 1 : list.Count;
            object[] previous = null;
            for (int i = 0; i < count; i++)
            {
                rowIndex = i;
                SetRow(r, noData ? null : list[i], i);
                object[] keys = groups.Select(g => (object)string.Join("\u0001", g.GroupFields.Select(f => Convert.ToString(r.GetCurrentColumnValue(f.FieldName))).ToArray())).ToArray();
                int changed = previous == null ? 0 : Enumerable.Range(0, keys.Length).Where(k => !Equals(keys[k], previous[k])).DefaultIfEmpty(keys.Length).Min();
                if (previous != null && changed < keys.Length)
                {
                    SetRow(r, list[i - 1], i - 1);
                    for (int k = keys.Length - 1; k >= changed; k--) PrintGroupFooter(r, footers, groups, k, i - 1);
                    SetRow(r, list[i], i);
                }
                if (previous == null || changed < keys.Length)
                    for (int k = previous == null ? 0 : changed; k < keys.Length; k++)
                    {
                        groupStart[groups[k]] = i;
                        PrintBand(groups[k]);
                    }
                previous = keys;
                PrintBand(detail);
                foreach (DetailReportBand sub in r.Bands.Cast<Band>().OfType<DetailReportBand>().OrderBy(d => d.Level))
                    PrintReport(sub, false);
            }
            if (count > 0 && previous != null)
                for (int k = groups.Count - 1; k >= 0; k--) PrintGroupFooter(r, footers, groups, k, count - 1);
            if (!root)
            {
                PrintBand(BandOf(r, BandKind.ReportFooter));
            }
            else
            {
                rowIndex = count;
                PrintBand(BandOf(r, BandKind.ReportFooter));
            }
            rows = saved;
            rowIndex = savedIndex;
        }

        private void PrintGroupFooter(XtraReportBase r, List<GroupFooterBand> footers, List<GroupHeaderBand> groups, int k, int last)
        {
            GroupFooterBand footer = footers.FirstOrDefault(f => f.Level == groups[k].Level);
            if (footer == null) return;
            currentGroup = groups[k];
            PrintBand(footer);
            currentGroup = null;
        }

        private GroupHeaderBand currentGroup;

        private static void SetRow(XtraReportBase r, object item, int index)
        {
            r.currentRow = item as DataRowView;
            r.currentItem = item is DataRowView ? null : item;
            r.CurrentRowIndex = index;
        }

        private void PrintBand(Band band)
        {
            PrintBand(band, false);
        }

        private void PrintBand(Band band, bool atFooter)
        {
            if (band == null || !band.Visible) return;
            foreach (XRControl c in new XRControl[] { band }.Concat(band.AllControls())) c.UpdateBinding(context);
            if (!band.RaiseBeforePrint()) return;
            float height = band.Height * scale;
            if (!atFooter && band.BandKind != BandKind.PageHeader && y + height > pageBottom - FooterHeight && y > pageTop + 0.5f)
            {
                FinishPage();
                NewPage();
            }
            if (!atFooter && band.PageBreak && y > pageTop + 0.5f) { FinishPage(); NewPage(); }
            float top = y;
            int first = page.Bricks.Count;
            float grow = PrintControls(band.Controls, left, top, height);
            // A band that grew past the room left on the page goes to the next page.
            if (grow > 0 && !atFooter && band.BandKind != BandKind.PageHeader && top + height + grow > pageBottom - FooterHeight && top > pageTop + 0.5f)
            {
                List<VisualBrick> moved = page.Bricks.GetRange(first, page.Bricks.Count - first);
                page.Bricks.RemoveRange(first, moved.Count);
                FinishPage();
                NewPage();
                foreach (VisualBrick b in moved)
                {
                    b.Rect = new RectangleF(b.Rect.X, b.Rect.Y - top + y, b.Rect.Width, b.Rect.Height);
                    page.Bricks.Add(b);
                    brickPages[b] = ps.Pages.Count - 1;
                }
            }
            band.RaiseAfterPrint();
            y += height + grow;
        }

        /// <summary>
        /// Prints the controls of a box of the given height, from the top down: a control moves
        /// down as far as those above it grew. Returns how far the box grew.
        /// </summary>
        private float PrintControls(XRControlCollection controls, float x0, float y0, float height)
        {
            var moves = new List<KeyValuePair<XRControl, float>>();
            float reach = height;
            foreach (XRControl c in controls.Cast<XRControl>().OrderBy(c => c.Top).ToArray())
            {
                float shift = moves.Where(m => m.Key.Bottom <= c.Top).Select(m => m.Value).DefaultIfEmpty(0).Max();
                float move = shift + PrintControl(c, x0, y0 + shift);
                moves.Add(new KeyValuePair<XRControl, float>(c, move));
                if (move > 0) reach = Math.Max(reach, c.Bottom * scale + move);
            }
            return reach - height;
        }

        /// <summary>
        /// Prints a control and its children; returns how much taller than designed it printed:
        /// a label that can grow takes the height its text needs at its width, a control grows
        /// with its children, and the cells of a row take the row's height.
        /// </summary>
        private float PrintControl(XRControl c, float x0, float y0)
        {
            c.UpdateBinding(context);
            if (!c.Visible || !c.RaiseBeforePrint()) return 0;
            XRLabel label = c as XRLabel;
            if (label != null && label.Summary.Running != SummaryRunning.None && label.DataBindings.Count > 0) label.Text = Summary(label);
            RectangleF rect = new RectangleF(x0 + c.Left * scale, y0 + c.Top * scale, c.Width * scale, c.Height * scale);
            Func<string, object> column = name => c.Report == null ? null : c.Report.GetCurrentColumnValue(name);
            VisualBrick brick = c.MakeBrick(new VisualBrick[0], rect, column);
            if (brick != null)
            {
                page.Bricks.Add(brick);
                brickPages[brick] = ps.Pages.Count - 1;
                if (c is XRPageInfo) pageInfos.Add(new KeyValuePair<VisualBrick, XRPageInfo>(brick, (XRPageInfo)c));
            }
            c.RaisePrintOnPage(ps.Pages.Count - 1, ps.Pages.Count);
            float grow = brick != null && label != null && c.CanGrow ? Math.Max(0, TextHeight(brick, c.WordWrap) - rect.Height) : 0;
            int first = page.Bricks.Count;
            if (c.PrintsChildren)
                grow = Math.Max(grow, PrintControls(c.Controls, rect.X, rect.Y, rect.Height));
            if (brick != null) brick.Rect = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height + grow);
            if (c is XRTableRow)
                foreach (VisualBrick b in page.Bricks.Skip(first).Where(b => b.BrickOwner is XRControl && ((XRControl)b.BrickOwner).Parent == c))
                    b.Rect = new RectangleF(b.Rect.X, b.Rect.Y, b.Rect.Width, rect.Height + grow);
            XRSubreport sub = c as XRSubreport;
            if (sub != null && sub.ReportSource != null) PrintSubreport(sub.ReportSource, rect);
            c.RaiseAfterPrint();
            return grow;
        }

        /// <summary>
        /// The height a brick's text takes with its padding: wrapped at the brick's width, or
        /// a line for each of its lines when the control does not wrap words.
        /// </summary>
        private float TextHeight(VisualBrick brick, bool wordWrap)
        {
            if (string.IsNullOrEmpty(brick.Text)) return 0;
            float width = wordWrap ? Math.Max(1, brick.Rect.Width - brick.Padding.Left - brick.Padding.Right) : 1e6f;
            using (StringFormat format = VisualBrick.Format(brick.TextAlignment))
                return measure.MeasureString(brick.Text, brick.Font ?? SystemFonts.DefaultFont, new SizeF(width, 1e6f), format).Height
                    + brick.Padding.Top + brick.Padding.Bottom;
        }

        /// <summary>
        /// A subreport's pages, built on their own, placed in the subreport's box of this page.
        /// </summary>
        private void PrintSubreport(XtraReport source, RectangleF rect)
        {
            if (source.DataSource == null) source.DataSource = report.DataSource;
            source.CreateDocument();
            float top = 0;
            foreach (Page p in source.PrintingSystem.Pages)
            {
                float offset = rect.Top + top - source.Margins.Top * source.Scale;
                foreach (VisualBrick b in p.Bricks)
                {
                    b.Rect = new RectangleF(rect.Left + b.Rect.Left - source.Margins.Left * source.Scale, offset + b.Rect.Top, b.Rect.Width, b.Rect.Height);
                    page.Bricks.Add(b);
                    brickPages[b] = ps.Pages.Count - 1;
                }
                top += p.Bricks.Count == 0 ? 0 : p.Bricks.Max(b => b.Rect.Bottom) - rect.Top - top;
            }
        }

        /// <summary>
        /// The summary of a label's bound column over its group, page or report.
        /// </summary>
        private string Summary(XRLabel label)
        {
            XRBinding binding = label.DataBindings[0];
            XtraReportBase r = label.Report;
            string name = context.GetColumnName(binding.DataSource, binding.DataMember);
            int from = 0, to = rows == null ? 0 : Math.Min(rows.Count, rowIndex + 1);
            if (label.Summary.Running == SummaryRunning.Page) from = pageRowStart;
            if (label.Summary.Running == SummaryRunning.Group && currentGroup != null && groupStart.ContainsKey(currentGroup)) from = groupStart[currentGroup];
            if (label.Summary.Running == SummaryRunning.Report || label.Band is ReportFooterBand) { from = 0; to = rows == null ? 0 : rows.Count; }
            var values = new List<object>();
            for (int i = from; i < to; i++)
            {
                object item = rows[i];
                DataRowView row = item as DataRowView;
                object v = row != null ? (row.Row.Table.Columns.Contains(name) ? row[name] : null) : item == null ? null : TypeDescriptor.GetProperties(item).Find(name, true)?.GetValue(item);
                if (v != null && !(v is DBNull)) values.Add(v);
            }
            SummaryFunc func = label.Summary.Func;
            if (func == SummaryFunc.DAvg || func == SummaryFunc.DCount || func == SummaryFunc.DSum)
                values = values.Distinct().ToList();
            object result;
            Func<IEnumerable<double>> numbers = () => values.Select(v => Convert.ToDouble(v, CultureInfo.InvariantCulture));
            switch (func)
            {
                case SummaryFunc.Count: case SummaryFunc.DCount: result = values.Count; break;
                case SummaryFunc.Sum: case SummaryFunc.DSum: result = values.Count == 0 ? 0.0 : numbers().Sum(); break;
                case SummaryFunc.Avg: case SummaryFunc.DAvg: result = values.Count == 0 ? 0.0 : numbers().Average(); break;
                case SummaryFunc.Max: result = values.Count == 0 ? null : values.Max(); break;
                case SummaryFunc.Min: result = values.Count == 0 ? null : values.Min(); break;
                case SummaryFunc.RecordNumber: result = rowIndex + 1; break;
                default: result = values.Count == 0 ? 0.0 : numbers().Sum(); break;
            }
            string format = label.Summary.FormatString ?? binding.FormatString;
            if (result == null) return "";
            return string.IsNullOrEmpty(format) ? Convert.ToString(result, CultureInfo.CurrentCulture) : string.Format(CultureInfo.CurrentCulture, format, result);
        }
    }
}

/*
 * Turns a DevExpress XtraReport layout into XSLT 1.0 stylesheet text that renders report data
 * either as a SpreadsheetML workbook or as an HTML page with CSS and script-drawn charts. Both
 * public methods walk the report's bands recursively, turning each band into a named xsl:template
 * and chaining them with xsl:call-template, while group header bands add templates that loop with
 * xsl:for-each over the table named by their first group field. A list of XPath strings used as a
 * stack holds the path of the innermost loop, so data-bound controls emit paths relative to it;
 * detail report bands and subreports recurse and then restore that stack. Column types found in a
 * DataSet-backed data source decide Excel cell types and the data-type of xsl:sort keys. The HTML
 * output collects CSS rules and chart scripts in dictionaries that are written into the page head
 * once every band has been visited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using DevExpress.XtraReports.UI;
using DevExpress.XtraCharts;
using System.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UserDesigner;
using System.Data;
using DevExpress.Data.Filtering;

namespace SelveVik
{
    /// <summary>
    /// Builds stylesheet text from the one report passed to the constructor. Each public call
    /// starts from empty template lists and a stack holding only "/", so calls don't depend on each
    /// other's results, but both read coordinates in the unit the constructor sets on the shared
    /// report.
    /// </summary>
    class XtraReportXsltBuilder
    {
        /// <summary>
        /// The report whose bands are converted; its DataSource also drives the column-type lookups
        /// for Excel cells and for sort keys.
        /// </summary>
        XtraReport report;
        public XtraReportXsltBuilder(XtraReport report)
        {
            this.report = report;
            // Setting the unit changes the caller's report object too. Afterwards Top, Left, Width
            // and Height are read in tenths of a millimetre, and the HTML code turns them into CSS
            // pixels by integer division by 3: a Height of 250 gives 83px.
            report.ReportUnit = DevExpress.XtraReports.UI.ReportUnit.TenthsOfAMillimeter;
        }

        //produces an excel style xslt string from the report's information
        public string GetExcelXsltString()
        {
            // A report with no bands gives an empty string instead of a stylesheet, so callers
            // can't count on getting valid XSLT back.
            if (report.Bands.Count == 0)
                return "";
            fcXmlElement root = getRootXslElement("xml");
            // The spreadsheet namespace is declared on the stylesheet root so that every
            // ss:-prefixed literal result element in any template resolves to it.
            root.AddAttribute("xmlns:ss", "urn:schemas-microsoft-com:office:spreadsheet");

            List<fcXmlElement> templates = new List<fcXmlElement>(); //a collection of all the templates within this xslt string
            // Its top entry is the path of the innermost xsl:for-each being built; "/" stands for
            // the document root, and bound paths that don't start with the top entry are made
            // absolute with a leading slash.
            List<string> contextStack = new List<string>(); // a stack used to keep track of the xml context through recursion
            contextStack.Add("/");

            // The template matching the document root is the entry point of the transform; it
            // holds the workbook skeleton, and band templates only run through the calls that
            // addExcelBands writes into the ss:Table.
            fcXmlElement rootLevelTemplate = new fcXmlElement("xsl:template");
            templates.Add(rootLevelTemplate);
            rootLevelTemplate.AddAttribute("match", "/");

            fcXmlElement workBook = new fcXmlElement("ss:Workbook", rootLevelTemplate);
            fcXmlElement workSheet = new fcXmlElement("ss:Worksheet", workBook);
            // The worksheet takes the report's Name as its tab name.
            workSheet.AddAttribute("ss:Name", report.Name);
            fcXmlElement table = new fcXmlElement("ss:Table", workSheet);
            // Band calls land inside the table in the order addExcelBands adds them, so that order
            // becomes the row order of the sheet; the band templates themselves are appended to
            // templates.
            addExcelBands(report.Bands, table, templates, contextStack, report.Name);

            // All templates, the root one first, follow xsl:output inside the stylesheet element;
            // named templates are found by name, so their order in the stylesheet doesn't change
            // the result.
            root.AddElements(templates.ToArray());
            return root.ToString();
        }

        /// <summary>
        /// Walks one band collection in GetSortedBands order and wires its templates together.
        /// Header bands are called straight from addTo. The body, either the entry group template
        /// or the detail template, is called at most once from addTo: the first band that needs it,
        /// a group header or a report or page footer, adds that call, or else the check after the
        /// loop does, and insertedFirstTemplateCall keeps it from being added twice. reportName
        /// prefixes every template name, so nested reports keep their names apart.
        /// </summary>
        private void addExcelBands(BandCollection bands, fcXmlElement addTo, List<fcXmlElement> allTemplates, List<string> contextStack, string reportName)
        {
            // Saved before any group header of this collection pushes its loop path, so report and
            // page footers read their fields in the context that was current when this collection
            // started, outside every group loop.
            string parentContext = contextStack[contextStack.Count - 1];

            System.Collections.IList sortedBands = bands.GetSortedBands();

            // Groups of this collection keyed by their Level. Dictionary.Add throws
            // ArgumentException if two group headers share a Level, and a group footer expects its
            // header's entry to be here already.
            Dictionary<int, XslGroup> groupsAtLevel = new Dictionary<int, XslGroup>();

            fcXmlElement currentGroup = null;

            bool insertedFirstTemplateCall = false;

            // Wrapper templates of nested detail report bands; their calls are added to the detail
            // template after the loop, once all bands of this collection have been seen.
            List<fcXmlElement> reportDetail = new List<fcXmlElement>();
            // Set when the DetailBand is met. A footer reached before any group header reads its
            // name, so in that case the detail band has to come before the footer in the sorted
            // order.
            fcXmlElement detailBandTemplate = null;
            for (int i = 0; i < sortedBands.Count; i++)
            {
                fcXmlElement template = null;
                Band band = sortedBands[i] as Band;
                Type t = band.GetType();
                // Headers are called directly from addTo in the top context, so they run once and
                // before the body call that a later band adds.
                if (t == typeof(ReportHeaderBand))
                {
                    template = getExcelXmlForBand(band, contextStack[contextStack.Count - 1], allTemplates, contextStack, reportName);
                    addTemplateCall(addTo, reportName + band.Name);

                }
                else if (t == typeof(ReportFooterBand))
                {
                    // A footer has to follow the body, so if nothing has called the body yet, the
                    // detail template's call is added ahead of the footer's own call.
                    if (!insertedFirstTemplateCall)
                    {
                        insertedFirstTemplateCall = true;
                        addTemplateCall(addTo, detailBandTemplate.GetAttribute("name").Value);
                    }
                    // parentContext is used instead of the stack top, because group loops pushed
                    // since this collection started would otherwise make the footer's paths
                    // relative to a group's table.
                    template = getExcelXmlForBand(band, parentContext, allTemplates, contextStack, reportName);
                    addTemplateCall(addTo, reportName + band.Name);

                }
                else if (t == typeof(PageHeaderBand))
                {
                    // A spreadsheet has no pages, so a page header is handled like a report header
                    // and runs once where it falls in the order.
                    template = getExcelXmlForBand(band, contextStack[contextStack.Count - 1], allTemplates, contextStack, reportName);
                    addTemplateCall(addTo, reportName + band.Name);

                }
                else if (t == typeof(PageFooterBand))
                {
                    if (!insertedFirstTemplateCall)
                    {
                        insertedFirstTemplateCall = true;
                        addTemplateCall(addTo, detailBandTemplate.GetAttribute("name").Value);
                    }
                    template = getExcelXmlForBand(band, parentContext, allTemplates, contextStack, reportName);
                    addTemplateCall(addTo, reportName + band.Name);

                }
                else if (t == typeof(GroupHeaderBand))
                {
                    // The first header met names the entry template prefix + "Group" + Level.
                    // createGroupTemplate makes level L call level L-1 inside its loop and level 0
                    // call the detail, so calling the first header's group template runs the whole
                    // nested chain when headers arrive from the highest level down.
                    GroupHeaderBand groupHeader = band as GroupHeaderBand;
                    if (!insertedFirstTemplateCall)
                    {
                        insertedFirstTemplateCall = true;
                        addTemplateCall(addTo, reportName + "Group" + groupHeader.Level);
                    }
                    // Read before createGroupTemplate pushes this group's loop path, so the header
                    // band and the saved XslGroup.Context both use the enclosing context rather
                    // than the group's own rows.
                    string contextString = contextStack[contextStack.Count - 1];
                    // The header band's own template is added here; the group template built next
                    // is added at the end of the loop body through template.
                    allTemplates.Add(getExcelXmlForBand(groupHeader, contextString, allTemplates, contextStack, reportName));
                    currentGroup = createGroupTemplate(groupHeader, contextStack, groupsAtLevel, bands, reportName);
                    groupsAtLevel.Add(groupHeader.Level, new XslGroup(groupHeader.Level, contextString, currentGroup));
                    template = currentGroup;

                }
                else if (t == typeof(DetailBand))
                {
                    DetailBand detail = band as DetailBand;
                    // Sort fields of the detail band become xsl:sort keys on the loop of the
                    // level-0 group, reached as level -1 + 1; with no level-0 group they are
                    // dropped, since the detail template has no loop of its own.
                    foreach (GroupField groupField in detail.SortFields)
                    {
                        // The stack top here is the innermost group's loop path, so the sort
                        // select is relative to the rows that loop visits. For example, field
                        // "DS.Orders.Date" under context "Orders" selects "./Date".
                        XslGroupField xslGroupField = new XslGroupField(groupField, contextStack[contextStack.Count - 1], report);
                        sortGroupByField(-1, xslGroupField, groupsAtLevel);
                    }
                    template = getExcelXmlForBand(band, contextStack[contextStack.Count - 1], allTemplates, contextStack, reportName);
                    detailBandTemplate = template;

                }
                else if (t == typeof(DetailReportBand))
                {
                    DetailReportBand detailReport = band as DetailReportBand;
                    // The wrapper is named with the parent prefix plus the band's name, and the
                    // nested bands are converted with that longer prefix, so their templates can't
                    // clash with the parent's.
                    template = new fcXmlElement("xsl:template");
                    template.AddAttribute("name", reportName + detailReport.Name);

                    // Group headers inside the nested bands push loop paths onto the shared stack
                    // that stay there after the nested walk, so the stack is copied first and
                    // refilled afterwards; otherwise later bands of this collection would get
                    // paths relative to a nested table.
                    List<string> oldStack = new List<string>();
                    foreach (string s in contextStack)
                    {
                        oldStack.Add(s);
                    }
                    addExcelBands(detailReport.Bands, template, allTemplates, contextStack, reportName + detailReport.Name);
                    contextStack.Clear();
                    foreach (string s in oldStack)
                    {
                        contextStack.Add(s);
                    }
                    reportDetail.Add(template);
                }
                else if (t == typeof(GroupFooterBand))
                {
                    GroupFooterBand groupFooter = band as GroupFooterBand;
                    // A group footer needs a header of the same Level already registered;
                    // otherwise this indexer throws KeyNotFoundException.
                    XslGroup xslGroup = groupsAtLevel[groupFooter.Level];
                    // The footer uses the context saved for its header, the one enclosing the
                    // group loop, not the loop's own path, so its fields aren't read from a single
                    // row.
                    allTemplates.Add(getExcelXmlForBand(groupFooter, xslGroup.Context, allTemplates, contextStack, reportName));
                    fcXmlElement groupTemplate = groupsAtLevel[groupFooter.Level].Template;
                    if (groupTemplate == null)
                    {
                        template = createGroupTemplate(groupFooter, contextStack, groupsAtLevel, bands, reportName);
                        if (!insertedFirstTemplateCall)
                        {
                            insertedFirstTemplateCall = true;
                            addTemplateCall(addTo, reportName + "Group" + groupFooter.Level);
                        }
                    }
                    else
                    {
                        // The footer call goes after the group template's xsl:for-each, so the
                        // footer runs once per call of the group template, after all rows of the
                        // loop.
                        addTemplateCall(groupsAtLevel[groupFooter.Level].Template, reportName + groupFooter.Name);
                    }

                }
                // The template chosen in the branch is appended here, such as the group template
                // right after its header's template.
                allTemplates.Add(template);
            }

            // Reached when the collection has a detail band but no group header or footer has
            // called the body yet; the call then follows the header calls already in addTo.
            if (!insertedFirstTemplateCall && detailBandTemplate != null)
            {
                insertedFirstTemplateCall = true;
                addTemplateCall(addTo, detailBandTemplate.GetAttribute("name").Value);
            }

            // Nested detail reports run at the end of the detail template, after its own content,
            // each time the detail template is called.
            foreach (fcXmlElement detailReport in reportDetail)
            {
                addTemplateCall(detailBandTemplate, detailReport.GetAttribute("name").Value);
            }
        }

        /// <summary>
        /// Makes one named template for a band and fills it with SpreadsheetML rows. Controls are
        /// laid out in Top, then Left order, and lastTop carries the previous control's Top so the
        /// callee can tell whether a control starts a new row. The rows list belongs to this band
        /// only, so no spreadsheet row spans two bands.
        /// </summary>
        private fcXmlElement getExcelXmlForBand(Band band, string currentContext, List<fcXmlElement> allTemplates, List<string> contextStack, string reportName)
        {
            fcXmlElement bandTemplate = new fcXmlElement("xsl:template");
            string templateName = reportName + band.Name;
            bandTemplate.AddAttribute("name", templateName);

            List<fcXmlElement> rows = new List<fcXmlElement>();
            List<XRControl> controlList = new List<XRControl>();
            foreach (XRControl control in band.Controls)
            {
                controlList.Add(control);
            }
            // Top is the primary key; Left only breaks ties between controls with equal Top.
            controlList = controlList.OrderBy(o => o.Top).ThenBy(o => o.Left).ToList();
            // The first control starts a row because rows is still empty, whatever lastTop holds.
            int lastTop = -1;
            // For controls at (Top 0, Left 100), (Top 0, Left 0) and (Top 40, Left 0), the sort
            // gives Left 0 then Left 100 as two cells of one row and the third control as the only
            // cell of a second row.
            foreach (XRControl control in controlList)
            {
                getExcelXmlElementForControl(bandTemplate, control, rows, currentContext, allTemplates, contextStack, reportName, lastTop);
                lastTop = control.Top;
            }

            return bandTemplate;
        }

        /// <summary>
        /// Appends the SpreadsheetML for one control to the band template. Tables write one ss:Row
        /// per table row, subreports expand into their own band calls, and any other control
        /// becomes one cell in the current or a new row. Cell text is either the control's literal
        /// text or the xsl:value-of markup produced by getTextFromControl.
        /// </summary>
        private void getExcelXmlElementForControl(fcXmlElement parent, XRControl control, List<fcXmlElement> rows,
            string currentContext, List<fcXmlElement> allTemplates, List<string> contextStack, string reportName, int lastTop)
        {
            // Built up front for the default case; tables and subreports return before using it.
            string dataSourceElement = getTextFromControl(control, currentContext);
            string excelDataType = null;
            // Without a data source no column can be looked up, so every cell is typed String.
            if (report.DataSource != null)
                excelDataType = getExcelDataTypeFromControl(control, report);
            else
                excelDataType = "String";

            //special case for XRTable
            if (control is XRTable)
            {
                XRTable table = control as XRTable;
                // Every table row starts a new ss:Row regardless of lastTop, and each is added to
                // rows, so a later control with the same Top as the table joins the table's last
                // row.
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    XRTableRow row = table.Rows[i];
                    fcXmlElement xmlRow = parent.AddElement(new fcXmlElement("ss:Row"));
                    rows.Add(xmlRow);
                    foreach (XRTableCell cell in row.Cells)
                    {
                        fcXmlElement xmlCell = new fcXmlElement("ss:Cell", xmlRow);
                        fcXmlElement data = new fcXmlElement("ss:Data", xmlCell);
                        // All cells share the type worked out for the table control itself, not
                        // one per cell binding.
                        data.AddAttribute("ss:Type", excelDataType);
                        // Each cell's text comes from the cell's own Text or binding; controls
                        // placed inside the cell aren't visited here.
                        data.Value = getTextFromControl(cell, currentContext);
                    }
                }
                return;
            }
            //special case for XRSubreport
            else if (control is XRSubreport)
            {
                XRSubreport subreport = control as XRSubreport;
                XtraReport rSource = subreport.ReportSource;
                // A subreport with no ReportSource writes nothing.
                if (rSource != null)
                {
                    List<string> oldStack = new List<string>();
                    foreach (string s in contextStack)
                    {
                        oldStack.Add(s);
                    }
                    // The subreport's band calls go straight into the current band template, with
                    // the subreport's report Name as the template prefix; the stack is saved
                    // around the walk for the same reason as for detail report bands.
                    addExcelBands(rSource.Bands, parent, allTemplates, contextStack, rSource.Name);
                    contextStack.Clear();
                    foreach (string s in oldStack)
                    {
                        contextStack.Add(s);
                    }
                }
                return;
            }

            //default
            fcXmlElement xmlRowDefault = null;
            // A new spreadsheet row starts for the first control and whenever this control sits
            // lower than the previous one. Otherwise the cell is appended to the last row, so
            // controls at the same height share one row, left to right.
            if (rows.Count == 0 || lastTop < control.Top)
            {
                xmlRowDefault = parent.AddElement(new fcXmlElement("ss:Row"));
                rows.Add(xmlRowDefault);
            }
            else
            {
                xmlRowDefault = rows[rows.Count - 1];
            }
            fcXmlElement xmlCellDefault = xmlRowDefault.AddElement(new fcXmlElement("ss:Cell"));
            fcXmlElement dataDefault = new fcXmlElement("ss:Data", xmlCellDefault);
            // The type is Number only for numeric columns, so Excel reads the value text as a
            // number there; every other column keeps its text as written.
            dataDefault.AddAttribute("ss:Type", excelDataType);
            dataDefault.Value = dataSourceElement;

        }

        /// <summary>
        /// Maps the column type found through the first binding to an Excel type; only Double gives
        /// Number here, whereas getExcelDataTypeFromControl also maps the integer types to Number.
        /// </summary>
        private string getExcelDataTypeFromDataBindings(XRBindingCollection dataBindings)
        {
            string dataType = getDataTypeFromBindingsAsString(dataBindings, report);
            switch (dataType.ToLower())
            {
                case "double":
                    return "Number";
                default:
                    return "String";
            }
        }


        /// <summary>
        /// Builds an HTML-output stylesheet. The root template writes html, head and body, the band
        /// walk fills the body with band divs and collects CSS rules and chart scripts, and those
        /// are written into the head only after the walk, since no rule or script is known before
        /// every control has been visited.
        /// </summary>
        public string GetHtmlXsltString()
        {
            if (report.Bands.Count == 0)
                return "";
            fcXmlElement root = getRootXslElement("html");

            // Maps a CSS selector to its declaration text. Every band, control, table row and
            // table cell adds one rule, and Dictionary.Add throws ArgumentException when two of
            // them produce the same selector, for example two controls with the same Name under
            // the same prefix.
            Dictionary<string, string> styles = new Dictionary<string, string>();
            // The scripts dictionary holds one entry per chart kind ("bar", "pie", "line") plus
            // "onload". A second chart of the same kind reuses the first one's script, so it is
            // drawn at the first chart's size.
            Dictionary<string, string> scripts = new Dictionary<string, string>();

            List<fcXmlElement> templates = new List<fcXmlElement>();
            List<string> contextStack = new List<string>();
            contextStack.Add("/");

            fcXmlElement rootLevelTemplate = new fcXmlElement("xsl:template");
            templates.Add(rootLevelTemplate);
            rootLevelTemplate.AddAttribute("match", "/");

            fcXmlElement htmlElem = new fcXmlElement("html", rootLevelTemplate);
            fcXmlElement head = new fcXmlElement("head", htmlElem);
            fcXmlElement meta = new fcXmlElement("meta", head);
            // Asks browsers that honour X-UA-Compatible to use their newest rendering mode.
            meta.AddAttribute("http-equiv", "X-UA-Compatible");
            meta.AddAttribute("content", "IE=Edge,chrome=1");
            // Created empty now so it sits in the head before the script; its text is filled in
            // after the band walk.
            fcXmlElement cssStyle = new fcXmlElement("style", head);
            fcXmlElement body = new fcXmlElement("body", htmlElem);
            addHtmlBands(styles, scripts, report.Bands, body, templates, contextStack, report.Name);

            // The script element is only written when at least one chart registered a drawing
            // function or onload code.
            if (scripts.Count > 0)
            {
                fcXmlElement script = new fcXmlElement("script", head);
                script.AddAttribute("disable-output-escaping", "yes");
                // Drawing functions are written as they are, while the onload entry is wrapped in
                // window.onload so its getElementById calls run only after the chart divs exist in
                // the page.
                foreach (KeyValuePair<string, string> pair in scripts)
                {
                    if (pair.Key == "onload")
                        script.Value += "window.onload = function(){\n" + pair.Value + "\n}\n";
                    else
                        script.Value += pair.Value + "\n";
                }
            }

            root.AddElements(templates.ToArray());
            StringBuilder styleString = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in styles)
            {
                // Each rule becomes the selector, a newline and the declarations in braces:
                // ".RptDetail" with "height:83px;position:relative;" gives
                // ".RptDetail\n{height:83px;position:relative;}\n".
                styleString.Append(pair.Key + "\n{" + pair.Value + "}\n");
            }
            cssStyle.Value = styleString.ToString();
            return root.ToString();
        }

        /// <summary>
        /// Walks a band collection exactly as addExcelBands does, with the same header, footer,
        /// group, detail and nested report wiring and the same stack handling, but each band
        /// template holds an HTML div built by getHtmlForBand, and the styles and scripts
        /// dictionaries are passed down so every control can register its CSS rule and chart code.
        /// </summary>
        private void addHtmlBands(Dictionary<string, string> styles, Dictionary<string, string> scripts, BandCollection bands, fcXmlElement addTo, List<fcXmlElement> allTemplates, List<string> contextStack, string reportName)
        {
            // The context outside any group loop of this collection, used by the report and page
            // footers.
            string parentContext = contextStack[contextStack.Count - 1];

            System.Collections.IList sortedBands = bands.GetSortedBands();

            Dictionary<int, XslGroup> groupsAtLevel = new Dictionary<int, XslGroup>();
            fcXmlElement currentGroup = null;

            bool insertedFirstTemplateCall = false;

            List<fcXmlElement> reportDetail = new List<fcXmlElement>();
            fcXmlElement detailBandTemplate = null;
            for (int i = 0; i < sortedBands.Count; i++)
            {
                fcXmlElement template = null;
                Band band = sortedBands[i] as Band;
                Type t = band.GetType();
                if (t == typeof(ReportHeaderBand))
                {
                    template = getHtmlForBand(band, styles, scripts, contextStack[contextStack.Count - 1], allTemplates, contextStack, reportName);
                    addTemplateCall(addTo, reportName + band.Name);

                }
                else if (t == typeof(ReportFooterBand))
                {
                    if (!insertedFirstTemplateCall)
                    {
                        insertedFirstTemplateCall = true;
                        addTemplateCall(addTo, detailBandTemplate.GetAttribute("name").Value);
                    }
                    template = getHtmlForBand(band, styles, scripts, parentContext, allTemplates, contextStack, reportName);
                    addTemplateCall(addTo, reportName + band.Name);

                }
                else if (t == typeof(PageHeaderBand))
                {
                    template = getHtmlForBand(band, styles, scripts, contextStack[contextStack.Count - 1], allTemplates, contextStack, reportName);
                    addTemplateCall(addTo, reportName + band.Name);

                }
                else if (t == typeof(PageFooterBand))
                {
                    if (!insertedFirstTemplateCall)
                    {
                        insertedFirstTemplateCall = true;
                        addTemplateCall(addTo, detailBandTemplate.GetAttribute("name").Value);
                    }
                    template = getHtmlForBand(band, styles, scripts, parentContext, allTemplates, contextStack, reportName);
                    addTemplateCall(addTo, reportName + band.Name);

                }
                else if (t == typeof(GroupHeaderBand))
                {
                    GroupHeaderBand groupHeader = band as GroupHeaderBand;
                    // As in the Excel walk, the first group header met names the entry of the
                    // group chain that addTo calls.
                    if (!insertedFirstTemplateCall)
                    {
                        insertedFirstTemplateCall = true;
                        addTemplateCall(addTo, reportName + "Group" + groupHeader.Level);
                    }
                    string contextString = contextStack[contextStack.Count - 1];
                    allTemplates.Add(getHtmlForBand(groupHeader, styles, scripts, contextString, allTemplates, contextStack, reportName));
                    currentGroup = createGroupTemplate(groupHeader, contextStack, groupsAtLevel, bands, reportName);
                    groupsAtLevel.Add(groupHeader.Level, new XslGroup(groupHeader.Level, contextString, currentGroup));
                    template = currentGroup;

                }
                else if (t == typeof(DetailBand))
                {
                    DetailBand detail = band as DetailBand;
                    foreach (GroupField groupField in detail.SortFields)
                    {
                        XslGroupField xslGroupField = new XslGroupField(groupField, contextStack[contextStack.Count - 1], report);
                        sortGroupByField(-1, xslGroupField, groupsAtLevel);
                    }
                    template = getHtmlForBand(band, styles, scripts, contextStack[contextStack.Count - 1], allTemplates, contextStack, reportName);
                    detailBandTemplate = template;

                }
                else if (t == typeof(DetailReportBand))
                {
                    DetailReportBand detailReport = band as DetailReportBand;
                    template = new fcXmlElement("xsl:template");
                    template.AddAttribute("name", reportName + detailReport.Name);

                    // The stack is copied before and restored after the nested walk, because group
                    // headers in the nested bands leave their loop paths on it.
                    List<string> oldStack = new List<string>();
                    foreach (string s in contextStack)
                    {
                        oldStack.Add(s);
                    }
                    // The nested bands write into the same styles and scripts dictionaries; their
                    // template and class names carry the longer prefix, which keeps their
                    // selectors apart from the parent's.
                    addHtmlBands(styles, scripts, detailReport.Bands, template, allTemplates, contextStack, reportName + detailReport.Name);
                    contextStack.Clear();
                    foreach (string s in oldStack)
                    {
                        contextStack.Add(s);
                    }
                    reportDetail.Add(template);
                }
                else if (t == typeof(GroupFooterBand))
                {
                    GroupFooterBand groupFooter = band as GroupFooterBand;
                    XslGroup xslGroup = groupsAtLevel[groupFooter.Level];
                    allTemplates.Add(getHtmlForBand(groupFooter, styles, scripts, xslGroup.Context, allTemplates, contextStack, reportName));
                    fcXmlElement groupTemplate = groupsAtLevel[groupFooter.Level].Template;
                    if (groupTemplate == null)
                    {
                        template = createGroupTemplate(groupFooter, contextStack, groupsAtLevel, bands, reportName);
                        if (!insertedFirstTemplateCall)
                        {
                            insertedFirstTemplateCall = true;
                            addTemplateCall(addTo, reportName + "Group" + groupFooter.Level);
                        }
                    }
                    else
                    {
                        addTemplateCall(groupsAtLevel[groupFooter.Level].Template, reportName + groupFooter.Name);
                    }
                }
                allTemplates.Add(template);
            }

            // As in the Excel walk, a collection whose body wasn't called by a group or a footer
            // calls the detail template last.
            if (!insertedFirstTemplateCall && detailBandTemplate != null)
            {
                insertedFirstTemplateCall = true;
                addTemplateCall(addTo, detailBandTemplate.GetAttribute("name").Value);
            }

            foreach (fcXmlElement detailReport in reportDetail)
            {
                // The call is added to the detail template after its div, so a nested report's
                // divs follow the detail band's div each time the detail template runs.
                addTemplateCall(detailBandTemplate, detailReport.GetAttribute("name").Value);
            }
        }

        /// <summary>
        /// Wraps a band in a named template holding one div whose class is the template name. The
        /// band div is position:relative, so the absolutely positioned control elements inside it
        /// are placed from the band's top-left corner. For a band Height of 300 the rule is the
        /// class with "height:100px;position:relative;".
        /// </summary>
        private fcXmlElement getHtmlForBand(Band band, Dictionary<string, string> styles, Dictionary<string, string> scripts,
            string currentContext, List<fcXmlElement> allTemplates, List<string> contextStack, string reportName)
        {
            //create xslt tag
            fcXmlElement bandTemplate = new fcXmlElement("xsl:template");

            //create div for band with class name
            fcXmlElement bandElement = new fcXmlElement("div");
            bandTemplate.AddElement(bandElement);
            string templateName = reportName + band.Name;
            bandTemplate.AddAttribute("name", templateName);
            bandElement.AddAttribute("class", templateName);

            //create and add styling for the band class
            string bandStyle = "height:" + band.Height / 3 + "px;" + "position:relative;";
            // Controls are added in collection order; unlike the Excel output no sort is needed,
            // because each element carries its own top and left.
            foreach (XRControl control in band.Controls)
            {
                // getHtmlElementForControl returns null for control types its switch doesn't
                // handle and for charts of any other kind.
                bandElement.AddElement(getHtmlElementForControl(control, styles, scripts, currentContext, allTemplates, contextStack, reportName));
            }
            // The band's rule is added after its controls' rules, and Add throws if another band
            // already produced this template name.
            styles.Add("." + templateName, bandStyle);

            return bandTemplate;
        }

        /// <summary>
        /// Turns one control into an element with a class made from the report prefix and the
        /// control name, registers that class's CSS rule, and puts an xsl:attribute for conditional
        /// styles first inside it. The element kind comes from a switch on the lower-cased runtime
        /// type name, so a type not listed there gives null. Panels, table cells and subreports
        /// recurse with the same dictionaries and stack.
        /// </summary>
        private fcXmlElement getHtmlElementForControl(XRControl control, Dictionary<string, string> styles, Dictionary<string, string> scripts, string currentContext, List<fcXmlElement> allTemplates, List<string> contextStack, string reportName)
        {
            fcXmlElement elem = null;

            //general settings

            Color backColor = control.GetEffectiveBackColor();
            // For Top 150, Left 30, Width 300 and Height 60 the rule starts
            // "position:absolute;overflow: hidden;top:50px;left:10px;width:100px;height:20px;". A
            // fully transparent effective back colour (alpha 0) leaves background-color out, so
            // the parent's colour shows through.
            string style = @"position:absolute;overflow: hidden;top:" + control.Top / 3 +
                           @"px;left:" + control.Left / 3 + @"px;width:" + control.Width / 3 +
                           @"px;height:" + control.Height / 3 + @"px;color:" + getRGBStringFromColor(control.ForeColor) + @";" +
                           (backColor.A != 0 ? ("background-color:" + getRGBStringFromColor(backColor) + ";") : "");
            // Either the control's literal Text or the serialized xsl:value-of that reads its
            // bound field.
            string cntrlText = getTextFromControl(control, currentContext);
            // The class name also serves as the element id for charts, which the onload code looks
            // up.
            string newClass = reportName + control.Name;


            //conditional formatting
            fcXmlElement xslAttr = new fcXmlElement("xsl:attribute");
            // The attribute takes its text only from the rules whose test holds; with no
            // formatting rules, or none matching, it still produces a style attribute, just an
            // empty one.
            xslAttr.AddAttribute("name", "style");
            foreach (FormattingRule f in control.FormattingRules)
            {
                fcXmlElement xslIf = new fcXmlElement("xsl:if", xslAttr);
                // The DataMember gets a trailing dot so getXPathFromString reads the whole member
                // as the table part, and getRelativeXPath then shortens that path against the
                // current loop path.
                string formatXPath = getRelativeXPath(getXPathFromString(f.DataMember + "."), currentContext);
                string condition = f.Condition;
                // The angle brackets become entities because the condition is written into a test
                // attribute, and '/' becomes div because XPath spells division that way; "[Qty] /
                // 2 > 1" turns into "[Qty] div 2 &gt; 1" before the field names are resolved.
                condition = condition.Replace("<", "&lt;");
                condition = condition.Replace(">", "&gt;");
                condition = condition.Replace("/", "div");
                // Each [Field] reference in the rule condition is replaced by the rule's table
                // path plus the field name. For example, DataMember "DS.Orders" becomes "Orders/"
                // through the trailing-dot conversion. With context "/", the condition "[Amount] >
                // 100" becomes "Orders/Amount &gt; 100". The character class [0-z] also matches
                // some punctuation between '9' and 'a'.
                foreach (Match m in Regex.Matches(condition, @"(\[[0-z]+\])"))
                {
                    // Replace changes every occurrence, so a field used twice is rewritten on its
                    // first match and the later match finds nothing left to replace.
                    condition = condition.Replace(m.Value, formatXPath + m.Value.Substring(1, m.Value.Length - 2));
                }
                xslIf.AddAttribute("test", condition);
                // The matched rule's colours are emitted as CSS text inside the xsl:attribute
                // named "style". Because it is set after the element's own attributes, it replaces
                // any style attribute the element had when the rule fires.
                xslIf.SetValue(string.Format("\r\ncolor:{0};\r\n{1}\r\n", getRGBStringFromColor(f.Formatting.ForeColor),
                    (f.Formatting.BackColor.A != 0 ? ("background-color:" + getRGBStringFromColor(f.Formatting.BackColor) + ";") : "")));
            }

            //Depending on the control type, set the new attributes

            switch (control.GetType().Name.ToLower())
            {
                // Only the first series' view name picks the chart kind; the helper function of
                // each kind is registered once, with the size of the first chart of that kind, and
                // each chart appends its own drawing call to the onload code.
                case "xrchart":
                    {
                        //get the type of graph based on the name of the first series
                        XRChart chart = control as XRChart;
                        // Only the first series' view decides the chart kind; a chart with no series
                        // has none and gives no element.
                        string seriesViewName = chart.Series.Count > 0 ? chart.Series[0].View.ToString().ToLower() : "";

                        // Only the first series is read for a bar chart, since the loop stops
                        // before index 1.
                        if (seriesViewName.StartsWith("bar") && chart.Series.Count > 0)
                        {
                            if (!scripts.ContainsKey("bar"))
                                scripts.Add("bar", getBarChartJS(control.Width / 3, control.Height / 3));

                            // The finished call reads document.getElementById('X').innerHTML =
                            // barChart({...}), where the braces come from the for-each's Before
                            // and After text and the transform fills in one "label" : value, pair
                            // per row.
                            StringBuilder jsBuilder = new StringBuilder("\ndocument.getElementById('" + newClass + "').innerHTML = barChart(");

                            //For every series in the chart add the data arrays to the jsBuilder
                            for (int i = 0; (i < chart.Series.Count && i < 1); i++)
                            {
                                Series s = chart.Series[i];
                                // A series without a value member or argument member stops the
                                // loop early, leaving barChart() with no argument.
                                if (s.ValueDataMembers == null || s.ValueDataMembers.Count == 0)
                                    break;
                                // For value member "DS.Sales.Amount" and argument "DS.Sales.Month"
                                // the paths are "Sales/Amount" and "Sales/Month", the shared path
                                // is "Sales", the per-row paths become "./Amount" and "./Month",
                                // and under context "/" the loop selects "Sales" unchanged.
                                string valuePath = getXPathFromString(s.ValueDataMembers[0]);
                                if (s.ArgumentDataMember == null || s.ArgumentDataMember.Length == 0)
                                    break;
                                string labelPath = getXPathFromString(s.ArgumentDataMember);

                                string contextString = getSharedXPath(valuePath, labelPath);
                                valuePath = getRelativeXPath(valuePath, contextString);
                                labelPath = getRelativeXPath(labelPath, contextString);
                                contextString = getRelativeXPath(contextString, currentContext);


                                //create the js for loop
                                fcXmlElement forEach = new fcXmlElement("xsl:for-each");
                                forEach.AddAttribute("select", contextString);
                                forEach.Before = "{";
                                forEach.After = "}";
                                fcXmlElement ifElem = new fcXmlElement("xsl:if", forEach);
                                // Rows that have no value node are skipped, so they add no entry
                                // to the object.
                                ifElem.AddAttribute("test", valuePath);
                                fcXmlElement valuef = addChartLabel(ifElem, labelPath, allTemplates);
                                // The &quot; in the select closes the label string that
                                // addChartLabel opened, giving output such as "Jan" : 12, for each
                                // row; the comma left before the closing brace is allowed in a
                                // JavaScript object literal.
                                valuef.AddAttribute("select", "concat('&quot;', ' : ', " + valuePath + ", ',')");

                                if (i > 0)
                                {
                                    jsBuilder.Append(",");
                                }
                                jsBuilder.Append(forEach.ToString());
                            }
                            jsBuilder.Append(")");
                            // All charts share one onload entry, each appending its assignment, so
                            // they draw in the order the controls were visited.
                            if (!scripts.ContainsKey("onload"))
                                scripts.Add("onload", "");
                            scripts["onload"] += jsBuilder.ToString();

                            // The div starts empty; its id is what the onload code looks up to
                            // fill its innerHTML with the SVG the chart function returns.
                            elem = new fcXmlElement("div");
                            elem.AddAttribute("class", newClass);
                            elem.AddAttribute("id", newClass);
                            break;
                        }
                        else if (seriesViewName.StartsWith("pie"))
                        {
                            // Pie charts read up to two series: the first becomes the costs object
                            // and the second the incomes object, which pieChart draws as an inner
                            // ring.
                            if (!scripts.ContainsKey("pie"))
                                scripts.Add("pie", getPieChartJS(control.Width / 3, control.Height / 3));
                            StringBuilder jsBuilder = new StringBuilder("\ndocument.getElementById('" + newClass + "').innerHTML = pieChart(");

                            //For every pie series in the chart add the data arrays to the jsBuilder
                            for (int i = 0; (i < chart.Series.Count && i < 2); i++)
                            {
                                Series s = chart.Series[i];
                                if (s.ValueDataMembers.Count == 0)
                                    break;
                                string valuePath = getXPathFromString(s.ValueDataMembers[0]);
                                if (s.ArgumentDataMember.Length == 0)
                                    break;
                                string labelPath = getXPathFromString(s.ArgumentDataMember);

                                string contextString = getSharedXPath(valuePath, labelPath);
                                valuePath = getRelativeXPath(valuePath, contextString);
                                labelPath = getRelativeXPath(labelPath, contextString);
                                contextString = getRelativeXPath(contextString, currentContext);


                                //create the js for loop
                                fcXmlElement forEach = new fcXmlElement("xsl:for-each");
                                forEach.AddAttribute("select", contextString);
                                forEach.Before = "{";
                                forEach.After = "}";
                                fcXmlElement ifElem = new fcXmlElement("xsl:if", forEach);
                                ifElem.AddAttribute("test", valuePath);
                                fcXmlElement valuef = addChartLabel(ifElem, labelPath, allTemplates);
                                // No comma is put in the value text here, because the separate
                                // xsl:if adds one only between pairs.
                                valuef.AddAttribute("select", "concat('&quot;', ' : ', " + valuePath + ")");
                                // A comma follows each pair but the last.
                                fcXmlElement comma = new fcXmlElement("xsl:if", ifElem);
                                comma.AddAttribute("test", "last() > position()");
                                comma.Value = ",";

                                // This comma separates the two object literals, making them the
                                // two arguments of pieChart.
                                if (i > 0)
                                {
                                    jsBuilder.Append(",");
                                }
                                jsBuilder.Append(forEach.ToString());
                            }

                            jsBuilder.Append(")");
                            if (!scripts.ContainsKey("onload"))
                                scripts.Add("onload", "");
                            scripts["onload"] += jsBuilder.ToString();

                            elem = new fcXmlElement("div");
                            elem.AddAttribute("class", newClass);
                            elem.AddAttribute("id", newClass);
                            break;
                        }
                        else if (seriesViewName.StartsWith("line"))
                        {
                            // Line charts read up to two series and pass them as color1, values1,
                            // color2, values2; each loop writes its colour and a bracketed array
                            // of values, for example 'rgba(238, 60, 150, 0.5)', [3,5,8].
                            if (!scripts.ContainsKey("line"))
                                scripts.Add("line", getLineChartJS(control.Width / 3, control.Height / 3));
                            StringBuilder jsBuilder = new StringBuilder("\ndocument.getElementById('" + newClass + "').innerHTML = lineChart(");

                            //For every series in the chart add the data arrays to the jsBuilder
                            for (int i = 0; (i < chart.Series.Count && i < 2); i++)
                            {
                                Series s = chart.Series[i];
                                if (s.ValueDataMembers.Count == 0)
                                    break;
                                string valuePath = getXPathFromString(s.ValueDataMembers[0]);
                                if (s.ArgumentDataMember.Length == 0)
                                    break;
                                string labelPath = getXPathFromString(s.ArgumentDataMember);

                                string contextString = getSharedXPath(valuePath, labelPath);
                                valuePath = getRelativeXPath(valuePath, contextString);
                                labelPath = getRelativeXPath(labelPath, contextString);
                                contextString = getRelativeXPath(contextString, currentContext);

                                string color = "rgba(238, 60, 150, 0.5)";
                                if (i > 0)
                                {
                                    color = "rgba(50, 153, 153, 0.5)";
                                    jsBuilder.Append(",");
                                }

                                //create the js for loop
                                fcXmlElement forEach = new fcXmlElement("xsl:for-each");
                                forEach.Before = "'" + color + "', [";
                                forEach.AddAttribute("select", contextString);
                                forEach.After = "]";
                                fcXmlElement ifElem = new fcXmlElement("xsl:if", forEach);
                                ifElem.AddAttribute("test", valuePath);
                                fcXmlElement valuef = new fcXmlElement("xsl:value-of", ifElem);
                                valuef.AddAttribute("select", valuePath);
                                fcXmlElement comma = new fcXmlElement("xsl:if", ifElem);
                                // A comma is written only between values and only after a value
                                // that converts to a number.
                                comma.AddAttribute("test", "last() > position() and string(number( " + valuePath + ")) != 'NaN'");
                                comma.Value = ",";
                                jsBuilder.Append(forEach.ToString());
                            }

                            jsBuilder.Append(")");
                            if (!scripts.ContainsKey("onload"))
                                scripts.Add("onload", "");
                            scripts["onload"] += jsBuilder.ToString();

                            elem = new fcXmlElement("div");
                            elem.AddAttribute("class", newClass);
                            elem.AddAttribute("id", newClass);
                            break;
                        }
                        // A chart whose first series is none of these kinds, or that has no
                        // series, leaves elem null.
                        break;
                    }
                case "xrrichtext":
                case "fcreportlabel":
                case "xrlabel":
                    {
                        // The font size in points is scaled by 1.5 to get pixels: 10pt gives 15px,
                        // and 9.75pt gives 14.625px.
                        style += "font-size:" + control.Font.Size * 1.5 + "px;font-family:'" + control.Font.Name + "';";

                        elem = new fcXmlElement("div");
                        elem.Value = cntrlText;

                        // The alignment's enum name, such as TopLeft or MiddleRight, is matched by
                        // its ending; any name ending in neither Left nor Right gives center.
                        string textAlign = control.TextAlignment.ToString().ToLower();
                        if (textAlign.EndsWith("left"))
                        {
                            style += "text-align:left;";
                        }
                        else if (textAlign.EndsWith("right"))
                        {
                            style += "text-align:right;";
                        }
                        else
                        {
                            style += "text-align:center;";
                        }


                        //text decoration
                        Font font = control.Font;
                        // Underline and strikeout share one text-decoration declaration: with both
                        // set the result is "text-decoration:underline line-through;".
                        StringBuilder fontAttribute = new StringBuilder();
                        if (font.Underline)
                        {
                            if (fontAttribute.Length > 0)
                                fontAttribute.Append(" underline");
                            else
                                fontAttribute.Append("text-decoration:underline");
                        }
                        if (font.Strikeout)
                        {
                            if (fontAttribute.Length > 0)
                                fontAttribute.Append(" line-through");
                            else
                                fontAttribute.Append("text-decoration:line-through");
                        }
                        if (fontAttribute.Length > 0)
                            style += fontAttribute.ToString() + ";";
                        if (font.Bold)
                        {
                            style += "font-weight: bold;";
                        }
                        if (font.Italic)
                        {
                            style += "font-style:italic;";
                        }

                        elem.AddAttribute("class", newClass);

                        break;
                    }
                case "xrcheckbox":
                    {
                        // The input is built with xsl:element and xsl:attribute children so that
                        // the checked attribute can be added at transform time only when the bound
                        // value calls for it.
                        XRCheckBox check = control as XRCheckBox;
                        style += "display: inline-block;";
                        //Create the input element
                        elem = new fcXmlElement("div");
                        fcXmlElement inputAttr = new fcXmlElement("xsl:element", elem);
                        inputAttr.AddAttribute("name", "input");

                        //type
                        fcXmlElement typeAttr = inputAttr.AddElement(new fcXmlElement("xsl:attribute"));
                        typeAttr.AddAttribute("name", "type");
                        typeAttr.SetValue("checkbox");

                        //id
                        fcXmlElement idAttr = inputAttr.AddElement(new fcXmlElement("xsl:attribute"));
                        idAttr.AddAttribute("name", "id");
                        // The input's id is the control's Name, and the label's for attribute
                        // points at that id, tying the caption to the box.
                        idAttr.SetValue(check.Name);

                        //onclick
                        fcXmlElement onclickAttr = inputAttr.AddElement(new fcXmlElement("xsl:attribute"));
                        onclickAttr.AddAttribute("name", "onclick");
                        // onclick returning false stops the user from toggling the box, so it only
                        // shows the data.
                        onclickAttr.SetValue("return false");

                        //conditional checked
                        fcXmlElement conditionalIf = new fcXmlElement("xsl:if", inputAttr);
                        // Bound data reads true or 1 when set; string() of an empty path is the
                        // context node's own text, so an unbound box stays unticked.
                        string checkPath = getXPathFromControl(check, currentContext);
                        // The comparison is case-sensitive, so only the strings true and 1 tick
                        // the box; any other text, such as True or yes, leaves it unticked.
                        conditionalIf.AddAttribute("test", "string(" + checkPath + ") = 'true' or string(" + checkPath + ") = '1'");
                        fcXmlElement checkedAttr = new fcXmlElement("xsl:attribute", conditionalIf);
                        checkedAttr.AddAttribute("name", "checked");

                        //label
                        fcXmlElement label = new fcXmlElement("label", elem);
                        label.Value = check.Text;
                        label.AddAttribute("for", check.Name);
                        elem.AddAttribute("class", newClass);
                        break;
                    }
                case "xrpicturebox":
                    {
                        XRPictureBox img = control as XRPictureBox;

                        //Create the image element.  point it to the file location
                        elem = new fcXmlElement("img");
                        // Only the control's ImageUrl is written into the page, as the src of the
                        // img.
                        elem.AddAttribute("src", img.ImageUrl);
                        elem.AddAttribute("class", newClass);
                        break;
                    }
                case "xrpanel":
                    {
                        XRPanel panel = control as XRPanel;
                        style += "height:" + panel.Height / 3 + @"px;width:" + panel.Width / 3 +
                                 @"px;";

                        //Create the div which will house the panel
                        elem = new fcXmlElement("div");

                        //Create all the controls and put them into the div
                        foreach (XRControl c in panel.Controls)
                        {
                            // Child controls keep their own Top and Left, which are relative to
                            // the panel, and the panel div is itself absolutely positioned, so the
                            // children are placed inside it.
                            elem.AddElement(getHtmlElementForControl(c, styles, scripts, currentContext, allTemplates, contextStack, reportName));
                        }

                        //add the css class
                        elem.AddAttribute("class", newClass);
                        break;
                    }
                case "xrtable":
                    {
                        // Builds an HTML table with one CSS rule per row and per cell, keyed by
                        // the table's class plus the row or cell Name, so those names must be
                        // distinct within the table's class or Add throws.
                        XRTable table = control as XRTable;
                        style += "height:" + table.Height / 3 + @"px;width:" + table.Width / 3 +
                                 @"px;";

                        //Create the table which will house all the controls
                        elem = new fcXmlElement("table");
                        elem.AddAttribute("cellspacing", "0");
                        elem.AddAttribute("cellpadding", "0");

                        //for each row, create a row element with its own cells
                        foreach (XRTableRow row in table.Rows)
                        {

                            fcXmlElement tr = new fcXmlElement("tr");
                            // Rows get a black border as wide as the table's BorderWidth,
                            // regardless of the control's BorderColor.
                            styles.Add("." + newClass + row.Name,
                                            "border: " + table.BorderWidth + @"px solid black;");

                            //For each cell, create a table cell and create all the controls in that cell (each cell should only have one control)
                            foreach (XRTableCell cell in row.Cells)
                            {
                                fcXmlElement td = new fcXmlElement("td");
                                // Controls inside a cell keep their absolute positions, which are
                                // taken from the td because the cell rule makes it
                                // position:relative.
                                foreach (XRControl c in cell.Controls)
                                {
                                    td.AddElement(getHtmlElementForControl(c, styles, scripts, currentContext, allTemplates, contextStack, reportName));
                                }
                                tr.AddElement(td);

                                // The cell rule sets the width from the cell's Width divided by 3:
                                // a Width of 300 gives width: 100px.
                                td.AddAttribute("class", newClass + cell.Name);

                                //use added styling to define missing default styling for cells, css tables default styling is odd
                                styles.Add("." + newClass + cell.Name, @"position:relative;" +
                                                                       @"border: " + table.BorderWidth + @"px solid black;" +
                                                                       @"width: " + (cell.Width / 3) + @"px;");

                                //For blank cells insert a blank div with size properties
                                if (cell.Controls.Count == 0)
                                {
                                    // Only a cell without controls shows the cell's own text or
                                    // binding, inside a div 4px narrower than the cell to leave
                                    // the 2px margins on each side: a Width of 300 gives 96px.
                                    fcXmlElement div = td.AddElement(new fcXmlElement("div"));
                                    div.AddAttribute("class", newClass + cell.Name + "div");
                                    styles.Add("." + newClass + cell.Name + "div",
                                        "width:" + ((cell.Width / 3) - 4) + @"px;" +
                                        "height:" + (cell.Height / 3) + @"px;" +
                                        @"overflow:hidden;white-space:nowrap;margin-left:2px;margin-right:2px;");
                                    div.Value = getTextFromControl(cell, currentContext);
                                }
                            }
                            tr.AddAttribute("class", newClass + row.Name);
                            elem.AddElement(tr);
                        }
                        break;
                    }
                case "xrsubreport":
                    {
                        XRSubreport subreport = control as XRSubreport;
                        style += "height:" + subreport.Height / 3 + @"px;width:" + subreport.Width / 3 + @"px;";

                        elem = new fcXmlElement("div");
                        elem.AddAttribute("class", newClass);

                        if (subreport.ReportSource != null)
                        {
                            List<string> oldStack = new List<string>();
                            foreach (string s in contextStack)
                            {
                                oldStack.Add(s);
                            }
                            // The subreport's bands are converted with this control's class as the
                            // prefix, so each subreport control gets its own template and class
                            // names even if two share a report source, and the band calls go
                            // inside this div.
                            addHtmlBands(styles, scripts, subreport.ReportSource.Bands, elem, allTemplates, contextStack, newClass);
                            contextStack.Clear();
                            foreach (string s in oldStack)
                            {
                                contextStack.Add(s);
                            }
                        }
                        break;
                    }
            }

            //border styling
            if (control.Borders == BorderSide.All)
            {
                // BorderSide.All gives one shorthand; the width is written as BorderWidth holds
                // it, without the division by 3 applied to positions and sizes.
                style += @"border: " + control.BorderWidth + @"px solid " +
                    getRGBStringFromColor(control.BorderColor) + ";";
            }
            else
            {
                // The flags enum's name lists each side, so Left plus Bottom, named "Left,
                // Bottom", gives border-left and border-bottom rules, and None gives no border at
                // all.
                string borderStyles = control.Borders.ToString().ToLower();
                if (borderStyles.Contains("left"))
                    style += @"border-left: " + control.BorderWidth + @"px solid " +
                        getRGBStringFromColor(control.BorderColor) + ";";
                if (borderStyles.Contains("top"))
                    style += @"border-top: " + control.BorderWidth + @"px solid " +
                        getRGBStringFromColor(control.BorderColor) + ";";
                if (borderStyles.Contains("right"))
                    style += @"border-right: " + control.BorderWidth + @"px solid " +
                        getRGBStringFromColor(control.BorderColor) + ";";
                if (borderStyles.Contains("bottom"))
                    style += @"border-bottom: " + control.BorderWidth + @"px solid " +
                        getRGBStringFromColor(control.BorderColor) + ";";
            }

            //add the style to the style collection
            styles.Add("." + newClass, style);
            // The conditional style attribute goes first, because XSLT takes no attribute after
            // an element's content.
            if (elem != null)
                elem.InsertElementAtStart(xslAttr);
            // elem can be null here; the class rule above is registered all the same, and a
            // duplicate class name would already have made that Add throw.
            return elem;
        }

        /// <summary>
        /// Returns the CLR type name of the first binding's column, such as Double or Int32, or
        /// "String" when the column can't be found.
        /// </summary>
        private static string getDataTypeFromBindingsAsString(XRBindingCollection bindingCollection, XtraReport report)
        {
            Type type = getDataTypeFromBindings(bindingCollection, report);
            if (type == null) return "String";
            return type.Name;
        }

        /// <summary>
        /// Columns of type Double, Int16, Int32 or Int64 map to Excel Number; everything else,
        /// including unbound controls, maps to String.
        /// </summary>
        private static string getExcelDataTypeFromControl(XRControl control, XtraReport report)
        {
            Type dataType = getDataTypeFromControl(control, report);
            // A null type, from a binding whose table or column isn't in the data source, also
            // gives String.
            if (dataType == null) return "String";
            switch (dataType.Name.ToLower())
            {
                case "double":
                case "int16":
                case "int32":
                case "int64":
                    return "Number";
                default:
                    return "String";
            }
        }

        /// <summary>
        /// An unbound control counts as String; a bound one is looked up through its first binding
        /// and may give null.
        /// </summary>
        private static Type getDataTypeFromControl(XRControl control, XtraReport report)
        {
            if (control.DataBindings.Count > 0)
            {
                return getDataTypeFromBindings(control.DataBindings, report);
            }
            return typeof(String);
        }

        /// <summary>
        /// Only the first binding is used; an empty collection gives null.
        /// </summary>
        private static Type getDataTypeFromBindings(XRBindingCollection bindingCollection, XtraReport report)
        {
            if (bindingCollection.Count > 0)
            {
                return getDataTypeFromDataSourceUsingDataMember(report.DataSource, bindingCollection[0].DataMember);
            }
            return null;
        }

        /// <summary>
        /// A member whose table or column can't be found gives null.
        /// </summary>
        private static Type getDataTypeFromDataSourceUsingDataMember(object dataSource, string dataMember)
        {
            DataColumn column = getDataColumnFromDataSourceUsingDataMember(dataSource, dataMember);
            if (column == null) return null;
            return column.DataType;
        }

        /// <summary>
        /// Builds the stylesheet root with the XSLT 1.0 namespace and an xsl:output whose method is
        /// "xml" or "html" as asked, UTF-8 encoded and indented; the callers append their templates
        /// after it.
        /// </summary>
        private static fcXmlElement getRootXslElement(string method)
        {
            fcXmlElement root = new fcXmlElement("xsl:stylesheet");
            root.AddAttribute("xmlns:xsl", "http://www.w3.org/1999/XSL/Transform");
            root.AddAttribute("version", "1.0");
            fcXmlElement output = new fcXmlElement("xsl:output", root);
            output.AddAttribute("encoding", "utf-8");
            output.AddAttribute("method", method);
            output.AddAttribute("indent", "yes");
            return root;
        }

        /// <summary>
        /// Builds the template named prefix + "Group" + Level. For a header it first calls the
        /// header band, then opens an xsl:for-each over the table of the first group field, pushes
        /// that path onto the stack, and inside the loop calls the next lower group, or the detail
        /// band at level 0. Further group fields become sort keys on the loop one level up when
        /// that group is already registered. For a footer it calls the footer band last and pops
        /// the stack.
        /// </summary>
        private fcXmlElement createGroupTemplate(GroupBand groupBand, List<string> contextStack, Dictionary<int, XslGroup> groupTemplates, BandCollection bands, string reportName)
        {
            // The enclosing context, read before this group pushes its own path.
            string contextString = contextStack[contextStack.Count - 1];
            fcXmlElement groupBandTemplate = new fcXmlElement("xsl:template");
            groupBandTemplate.AddAttribute("name", reportName + "Group" + groupBand.Level);
            fcXmlElement parent = groupBandTemplate;
            if (groupBand is GroupHeaderBand)
            {
                //create the xsl:for-each tag
                GroupHeaderBand groupHeaderBand = groupBand as GroupHeaderBand;
                // The header band is called before the loop, so it runs once each time the group
                // template runs, not once per row.
                addTemplateCall(groupBandTemplate, reportName + groupHeaderBand.Name);

                for (int i = 0; i < groupHeaderBand.GroupFields.Count; i++)
                {
                    GroupField gField = groupHeaderBand.GroupFields[i];
                    if (i == 0)
                    {
                        // Only the first group field opens a loop, and the loop then becomes the
                        // parent of the calls below, so they run once per selected row; with no
                        // group fields parent stays the template itself.
                        parent = parent.AddElement(new fcXmlElement("xsl:for-each"));
                        // The loop selects the table part of the field: "DS.Orders.CustomerID"
                        // gives "Orders", and "DS.Lines/Orders.Qty" gives "Orders/Lines", since
                        // the '/' parts of the table name are reversed.
                        string select = getForEachElementXPath(gField.FieldName);
                        // The absolute path is pushed, not the shortened select, so later bands
                        // compare their own absolute paths against it.
                        contextStack.Add(select);
                        if (select.StartsWith(contextString))
                        {
                            // Strips the enclosing context so the select is relative. For example,
                            // select "Orders/Lines" under context "Orders" gives "./Lines", and the
                            // context itself, a second group on the same table, gives ".".
                            select = getRelativeXPath(select, contextString);
                        }
                        parent.AddAttribute("select", select);
                        contextString = contextStack[contextStack.Count - 1];
                    }

                    else
                    {
                        // contextStack[Count - 2] is the context from before the push, so the sort
                        // select is relative to the rows of the enclosing loop.
                        XslGroupField xslGroupField = new XslGroupField(gField, contextStack[contextStack.Count - 2], report);
                        sortGroupByField(groupHeaderBand.Level, xslGroupField, groupTemplates);
                    }
                }

            }
            // Level L calls level L-1 inside its loop; level 0 calls the detail template named
            // from the same band collection, which needs a DetailBand in it.
            if (groupBand.Level > 0)
            {
                addTemplateCall(parent, reportName + "Group" + (groupBand.Level - 1));
            }
            else
            {
                addTemplateCall(parent, reportName + (bands[BandKind.Detail] as DetailBand).Name);
            }

            //close with the call to the next group band template
            if (groupBand is GroupFooterBand)
            {
                // The footer runs after the loop, and popping removes a path this group pushed, so
                // later bands of the collection see the enclosing context again.
                addTemplateCall(groupBandTemplate, reportName + groupBand.Name);
                contextStack.RemoveAt(contextStack.Count - 1);
            }
            return groupBandTemplate;
        }

        /// <summary>
        /// Puts an xsl:sort on the loop of the group one level above groupLevel; -1 addresses the
        /// level-0 group. Returns null, adding nothing, when that group isn't registered or has no
        /// loop.
        /// </summary>
        private static fcXmlElement sortGroupByField(int groupLevel, XslGroupField groupField, Dictionary<int, XslGroup> groupTemplates)
        {
            XslGroup belowGroup = getParentGroup(groupTemplates, groupLevel);
            if (belowGroup == null) return null;
            return addXslSortToGroup(belowGroup, groupField.Select, groupField.Order, groupField.DataType);
        }

        /// <summary>
        /// A group that has no loop gets no sort and gives null.
        /// </summary>
        private static fcXmlElement addXslSortToGroup(XslGroup groupTemplate, string xPathSortField, string order, string dataType)
        {
            fcXmlElement forEach = getGroupForEachElement(groupTemplate);
            if (forEach != null)
                return addXslSortToForEach(forEach, xPathSortField, order, dataType);
            return null;
        }

        private static fcXmlElement addXslSortToForEach(fcXmlElement forEach, string xPathSortField, string order, string dataType)
        {

            // xsl:sort must come before any other child of xsl:for-each, so each sort is inserted
            // after the sorts already there, which keeps the first one added as the primary key.
            fcXmlElement sortElem = forEach.InsertElementAtIndex(new fcXmlElement("xsl:sort"), forEach.Children.FindAll(c => c.Name == "xsl:sort").Count);
            // order is the lower-cased SortOrder name, such as ascending or descending, and
            // data-type is number or text as worked out by XslGroupField.
            sortElem.AddAttribute("select", xPathSortField);
            sortElem.AddAttribute("order", order);
            sortElem.AddAttribute("data-type", dataType);
            return sortElem;
        }

        /// <summary>
        /// The group template's loop; null for a group whose header had no group fields, since then
        /// no loop was made.
        /// </summary>
        private static fcXmlElement getGroupForEachElement(XslGroup group)
        {
            return group.Template.GetChildElement("xsl:for-each");
        }

        /// <summary>
        /// Linear search for the entry at childLevel + 1: for child level 0 it returns the level-1
        /// group, for -1 the level-0 group, and null when no such key exists.
        /// </summary>
        private static XslGroup getParentGroup(Dictionary<int, XslGroup> elems, int childLevel)
        {
            if (elems.Count > 0)
            {
                foreach (KeyValuePair<int, XslGroup> element in elems)
                {
                    if (element.Key == childLevel + 1) return element.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the value stored under the highest key. It starts from the entry at key 0, so a
        /// non-empty dictionary without key 0 makes the indexer throw KeyNotFoundException.
        /// </summary>
        private static fcXmlElement getBaseGroup(Dictionary<int, fcXmlElement> elems)
        {
            if (elems.Count > 0)
            {
                KeyValuePair<int, fcXmlElement> base_ = new KeyValuePair<int, fcXmlElement>(0, elems[0]);
                foreach (KeyValuePair<int, fcXmlElement> element in elems)
                {
                    if (element.Key > base_.Key) base_ = element;
                }
                return base_.Value;
            }
            return null;
        }

        /// <summary>
        /// Adds an xsl:call-template to parent; the called template keeps the caller's current node
        /// as its context, which is how band templates inside a loop read the loop's row.
        /// </summary>
        private static void addTemplateCall(fcXmlElement parent, string templateToCall)
        {
            fcXmlElement applyTemplate = new fcXmlElement("xsl:call-template");
            applyTemplate.AddAttribute("name", templateToCall);
            parent.AddElement(applyTemplate);
        }

        /// <summary>
        /// Writes a chart label as the opening quote of a script string and the label through the
        /// jsLabel template, which the first call adds to the stylesheet. That template writes
        /// markup characters as entities and doubles backslashes, because the chart script puts
        /// the label into the page as markup; line breaks become spaces. Returns the
        /// xsl:value-of that follows the label.
        /// </summary>
        private static fcXmlElement addChartLabel(fcXmlElement parent, string labelPath, List<fcXmlElement> allTemplates)
        {
            // Writes the opening double quote of the label string; the &quot; inside the select
            // attribute is a quote character once the stylesheet is parsed.
            new fcXmlElement("xsl:value-of", parent).AddAttribute("select", "'&quot;'");
            fcXmlElement call = new fcXmlElement("xsl:call-template", parent).AddAttribute("name", "jsLabel");
            new fcXmlElement("xsl:with-param", call).AddAttribute("name", "text").AddAttribute("select", "translate(" + labelPath + ", '&#10;&#13;', '  ')");
            // The helper template is made for the first chart label and found by name afterwards,
            // so the stylesheet holds it once however many charts there are.
            if (!allTemplates.Exists(t => t.GetAttribute("name") != null && t.GetAttribute("name").Value == "jsLabel"))
            {
                fcXmlElement template = new fcXmlElement("xsl:template").AddAttribute("name", "jsLabel");
                new fcXmlElement("xsl:param", template).AddAttribute("name", "text");
                // Handles one character per call and recurses on the rest, so an empty text ends
                // the recursion and its depth grows with the label length.
                fcXmlElement any = new fcXmlElement("xsl:if", template).AddAttribute("test", "$text != ''");
                new fcXmlElement("xsl:variable", any).AddAttribute("name", "c").AddAttribute("select", "substring($text, 1, 1)");
                fcXmlElement choose = new fcXmlElement("xsl:choose", any);
                foreach (string c in new[] { "&amp;", "&lt;", "&gt;", "&quot;" })
                    new fcXmlElement("xsl:when", choose).AddAttribute("test", "$c = '" + c + "'").SetValue("&amp;" + c.Substring(1));
                new fcXmlElement("xsl:when", choose).AddAttribute("test", "$c = '\\'").SetValue("\\\\");
                new fcXmlElement("xsl:value-of", new fcXmlElement("xsl:otherwise", choose)).AddAttribute("select", "$c");
                fcXmlElement next = new fcXmlElement("xsl:call-template", any).AddAttribute("name", "jsLabel");
                new fcXmlElement("xsl:with-param", next).AddAttribute("name", "text").AddAttribute("select", "substring($text, 2)");
                allTemplates.Add(template);
            }
            // The returned value-of sits after the label call; callers give it a select that
            // closes the quote and writes the value.
            return new fcXmlElement("xsl:value-of", parent);
        }

        /// <summary>
        /// Turns the first binding into a path for use under currentContext. A path inside the
        /// context loses it and gets "./", so "Orders/Total" under "Orders" gives "./Total"; any
        /// other path gets a leading slash, so under "/" it becomes "/Orders/Total". Unbound
        /// controls give an empty string.
        /// </summary>
        private static string getXPathFromControl(XRControl control, string currentContext)
        {
            if (control.DataBindings.Count > 0)
            {
                string valuePath = getXPathFromString(control.DataBindings[0].DataMember);
                if (valuePath.StartsWith(currentContext))
                {
                    valuePath = "./" + valuePath.Substring(currentContext.Length + 1);
                }
                else
                {
                    valuePath = "/" + valuePath;
                }
                return valuePath;
            }
            return "";
        }

        /// <summary>
        /// Returns a control's literal Text when it isn't bound; otherwise returns the serialized
        /// xsl:value-of that reads its field, wrapped in an aggregate when the label summarises its
        /// group and in a concat when the binding has a format string.
        /// </summary>
        private static string getTextFromControl(XRControl control, string currentContext)
        {
            string text = control.Text;
            string controlXPath = getXPathFromControl(control, currentContext);
            if (controlXPath.Length > 0)
            {
                if (control is XRLabel)
                {
                    XRLabel label = control as XRLabel;
                    // Only summaries that run over the group become aggregates, acting on every
                    // node the path selects from the current node; other running modes read the
                    // field as it is.
                    if (label.Summary.Running == SummaryRunning.Group)
                    {
                        switch (label.Summary.Func)
                        {
                            case SummaryFunc.Avg:
                                // Avg divides the sum by the count: for values 2, 4 and 9 it gives
                                // 15 div 3 = 5.
                                controlXPath = "sum(" + controlXPath + ")" + " div count(" + controlXPath + ")";
                                break;
                            case SummaryFunc.Count:
                                controlXPath = "count(" + controlXPath + ")";
                                break;
                            case SummaryFunc.DAvg:
                                // The D forms go through distinctXPath, so a repeated value counts
                                // once: for 5, 5 and 7, DSum gives 12 and DCount gives 2.
                                controlXPath = "sum(" + distinctXPath(controlXPath) + ") div count(" + distinctXPath(controlXPath) + ")";
                                break;
                            case SummaryFunc.DCount:
                                controlXPath = "count(" + distinctXPath(controlXPath) + ")";
                                break;
                            case SummaryFunc.DSum:
                                controlXPath = "sum(" + distinctXPath(controlXPath) + ")";
                                break;
                            // XPath 1.0 has no max or min: the largest node is the one that no node
                            // of the set exceeds.
                            case SummaryFunc.Max:
                                // The '<' is written as an entity because the expression ends up
                                // in a select attribute of the stylesheet, where '>' needs no
                                // escaping; [1] keeps a single node when several hold the largest
                                // value.
                                controlXPath = controlXPath + "[not(. &lt; " + nodesOf(controlXPath) + ")][1]";
                                break;
                            case SummaryFunc.Min:
                                controlXPath = controlXPath + "[not(. > " + nodesOf(controlXPath) + ")][1]";
                                break;
                            case SummaryFunc.Sum:
                                controlXPath = "sum(" + controlXPath + ")";
                                break;
                        }
                    }
                }
                fcXmlElement valuef = new fcXmlElement("xsl:value-of");
                string formatString = control.DataBindings[0].FormatString;
                // A non-empty format string turns the value into a concat of the text around the
                // placeholder and the value.
                if (formatString != "")
                {
                    //A format such as {0:#,##0.0} has the ':' after "{0" removed so the rest can serve as the format-number pattern
                    int newSectSpot = -1;
                    // The scan starts at the first "{0" and stops at the first ':' or '}', so only
                    // a colon inside that placeholder counts as a format section.
                    int start = formatString.IndexOf("{0");
                    for (int i = start; i < formatString.Length; i++)
                    {
                        char chr = formatString[i];
                        if (chr == ':')
                        {
                            newSectSpot = i;
                            break;
                        }
                        if (chr == '}')
                            break;
                    }

                    if (newSectSpot > -1)
                    {
                        formatString = formatString.Remove(newSectSpot, 1);

                        //turn the format string into an XSLT concat, formatting the value with format-number
                        formatString = string.Format("concat('{0}')", formatString);
                        // "{0:#,##0.00}" loses its colon, becomes "concat('{0#,##0.00}')", and the
                        // two replacements give "concat('' , format-number(PATH,'#,##0.00') ,
                        // '')".
                        controlXPath = formatString.Replace("{0", "' , format-number(" + controlXPath + ",'").Replace("}", "') , '");

                    }
                    else
                    {
                        //turn the format string into an XSLT concat around the plain value
                        formatString = string.Format("concat('{0}')", formatString);
                        // "Total: {0}" becomes "concat('Total: {0}')" and then "concat('Total: ' ,
                        // PATH , '')".
                        controlXPath = formatString.Replace("{0", "' , " + controlXPath).Replace("}", " , '");
                    }


                }
                valuef.AddAttribute("select", controlXPath);
                return valuef.ToString();
            }

            return text;
        }

        /// <summary>
        /// Makes an XPath relative to the current context: an equal path gives ".", and a path
        /// under the context loses the prefix and its separator. For example, xpath "Orders/Total"
        /// with context "Orders" gives "./Total". A path outside the context is returned unchanged.
        /// </summary>
        private static string getRelativeXPath(string xpath, string context)
        {
            if (xpath == context)
                return ".";
            if (xpath.StartsWith(context + "/"))
            {
                return "./" + xpath.Substring(context.Length + 1);
            }
            return xpath;
        }

        /// <summary>
        /// Path of the first binding without any context handling; the control needs at least one
        /// binding.
        /// </summary>
        private static string getXPathFromControl(XRControl control)
        {
            return getXPathFromString(control.DataBindings[0].DataMember);
        }

        /// <summary>
        /// Reads the last two '.'-separated parts of a data member as table and column and joins
        /// them with '/'. A table part holding '/' is reversed segment by segment, so
        /// "DS.Lines/Orders.Qty" gives "Orders/Lines/Qty", while "DS.Orders.Total" gives
        /// "Orders/Total". A member with no '.' gives an empty string, and a trailing dot leaves a
        /// trailing slash: "DS.Orders." gives "Orders/".
        /// </summary>
        private static string getXPathFromString(string sourceString)
        {
            string[] dataMembers = sourceString.Split('.');
            if (dataMembers.Length < 2)
                return "";
            string tableName = dataMembers[dataMembers.Length - 2];
            string[] tableNames = tableName.Split('/');
            Array.Reverse(tableNames);
            tableName = string.Join("/", tableNames);
            dataMembers = (tableName + "/" + dataMembers[dataMembers.Length - 1]).Split('/');
            return string.Join("/", dataMembers, 0, dataMembers.Length);
        }

        /// <summary>
        /// Drops the column from a field's path to get the table to loop over: "DS.Orders.ID" gives
        /// "Orders", and a field with no '.' gives an empty string.
        /// </summary>
        private static string getForEachElementXPath(string sourceString)
        {
            string[] dataMembers = getXPathFromString(sourceString).Split('/');
            return string.Join("/", dataMembers, 0, dataMembers.Length - 1);
        }

        /// <summary>
        /// The nodes of path whose value no earlier node of path has, in XPath 1.0, which has no
        /// distinct-values.
        /// </summary>
        private static string distinctXPath(string path)
        {
            string all = nodesOf(path);
            // The '. = ...' comparison tests the candidate's value against every earlier node that
            // also belongs to the full set, found with the count(. | set) = count(set) membership
            // test, so only the first node holding each value is kept.
            return path + "[not(. = (preceding::* | preceding::*/@*)[count(. | " + all + ") = count(" + all + ")])]";
        }

        /// <summary>
        /// The nodes a path selects, written for use inside a predicate.
        /// </summary>
        private static string nodesOf(string path)
        {
            // Inside a predicate a relative path would start from the node being tested, so it is
            // anchored to current(), the node the instruction runs on; "./Amount" gives
            // "current()/./Amount", and an absolute path is left as it is.
            return path.StartsWith("/") ? path : "current()/" + path;
        }

        /// <summary>
        /// Leading segments shared by two paths: "Sales/Amount" and "Sales/Month" give "Sales";
        /// paths that differ at the first segment give an empty string, and equal paths give the
        /// whole path.
        /// </summary>
        private static string getSharedXPath(string x1, string x2)
        {
            string[] x1arr = x1.Split('/');
            string[] x2arr = x2.Split('/');
            string shared = "";

            for (int i = 0; i < x1arr.Length && i < x2arr.Length; i++)
            {
                if (x1arr[i] != x2arr[i])
                    break;
                shared += x1arr[i] + "/";
            }
            if (shared.Length == 0)
                return shared;
            return shared.Substring(0, shared.Length - 1);
        }

        private static string getRGBStringFromColor(Color color)
        {
            // Alpha is ignored; red 255, green 165, blue 0 gives "#ffa500".
            return "#" + twoHexDigits(color.R) + twoHexDigits(color.G) + twoHexDigits(color.B);
        }

        private static string twoHexDigits(byte color)
        {
            string hex = "0123456789abcdef";
            // High nibble, then low nibble: 200 gives 'c' for 12 and '8', so "c8".
            return new string(new char[]{ hex[ (int)Math.Floor(color / 16.0) ],
                                         hex[ color % 16 ]});
        }

        private static string getColumnNameFromDataMember(string dataMember)
        {
            // The part after the last '.'; a member without '.' is returned whole.
            string[] dataMembers = dataMember.Split('.');
            return dataMembers[dataMembers.Length - 1];
        }

        /// <summary>
        /// A DataMember without '.' names no table, which gives null.
        /// </summary>
        private static string getTableNameFromDataMember(string dataMember)
        {
            string[] dataMembers = dataMember.Split('.');
            string tableName = dataMembers.Length < 2 ? null : dataMembers[dataMembers.Length - 2];
            return tableName;
        }

        /// <summary>
        /// Finds the DataSet behind a DataSet, DataTable or DataView source and takes the named
        /// table from it. Any other source, or a table or view whose table belongs to no DataSet,
        /// gives null.
        /// </summary>
        private static DataTable getTableFromDataSource(object dataSource, string tableName)
        {
            DataSet set = null;
            if (dataSource is DataSet)
            {
                set = dataSource as DataSet;
            }
            else if (dataSource is DataTable)
            {
                set = (dataSource as DataTable).DataSet;
            }
            else if (dataSource is DataView)
            {
                set = (dataSource as DataView).Table.DataSet;
            }
            if (set == null)
                return null;
            // DataTableCollection's string indexer gives null when no table has that name.
            return set.Tables[tableName];
        }

        private static DataColumn getDataColumnFromDataSourceUsingDataMember(object dataSource, string dataMember)
        {
            string tableName = getTableNameFromDataMember(dataMember);
            string columnName = getColumnNameFromDataMember(dataMember);
            DataTable table = getTableFromDataSource(dataSource, tableName);
            // The table is looked up by name in the whole DataSet, using only the part just before
            // the column, not any relation path.
            return getColumnFromDataSource(table, columnName);
        }

        private static DataColumn getColumnFromDataSource(DataTable dataTable, string columnName)
        {
            if (dataTable == null)
                return null;
            // DataColumnCollection's string indexer gives null for an unknown column name.
            return dataTable.Columns[columnName];
        }

        //charting

        //Creates a [height]x[width] bar chart using JavaScript.  The string representing the JavaScript
        //must be in a specific format for the grand function to read in x y arrays of values
        private string getBarChartJS(int width, int height)
        {
            // The script defines barChart(items), which lists an object's label and value pairs in
            // for-in order and returns SVG text. The step is range / 5 rounded down to 1, 2, 2.5
            // or 5 times a power of ten, then min and max move outward to multiples of it, with a
            // positive min set to zero. For values 0 to 83, 16.6 gives a step of 10 and an axis
            // from 0 to 90. Values are padded with zeros to a multiple of five. Called as a plain
            // function, its this.* values live on the global object.
            return @"<![CDATA[
function barChart(items) {
    var hiddenSpan = document.createElement('span')
    document.body.appendChild(hiddenSpan)
    
    this.height = " + height + @",
    this.width = " + width + @",
    this.fontSize = 12,
    this.offsetX = 50,
    this.offsetY = 20,
    this.colors = [
        {
            red: 238,
            green: 60,
            blue: 150
        },
        {
            red: 50,
            green: 153,
            blue: 153
        },
        {
            red: 133,
            green: 200,
            blue: 241
        }
    ]
    
    function numberAsString(val){
        var left = '' + val
        var splitNum = left.split('.')
        left = splitNum[0]
        var right = ''
        if (splitNum.length > 1)
            var right = '.' + splitNum[1]
        for(var i = left.length - 3; val > 0 ? i > 0 : i > 1; i -= 3)
            left = left.slice(0, i) + ',' + left.slice(i, left.length)
        return left + right
    }
    
    function log10(val) {
        return Math.log(val) / Math.LN10;
    }
    
    function getMaxValue(values){
        var biggest = values[0]
        for (var i = 1; i < values.length; i++){
            if (values[i] > biggest)
                biggest = values[i]
        }
        this.max = biggest
    }
    
    function getMinValue(values){
        var smallest = values[0]
        for (var i = 1; i < values.length; i++){
            if (values[i] < smallest)
                smallest = values[i]
        }
        this.min = smallest
    }
    
    function getMinValueWithInterval(){
        var val = this.min
        if (val > 0)
            val = 0
        else {
            var add = val % this.yInterval
            val -= add == 0 ? 0 : this.yInterval + add;
        }
        this.min = val
    }
    
    function getMaxValuesWithInterval(){
        var val = this.max
        if (val < 0)
            val = 0
        else {
            var add = val % this.yInterval
            val += add == 0 ? 0 : this.yInterval - add;
        }
        this.max = val
    }
    
    function getNiceYInterval(){
        var range = this.max - this.min
        var interval = range / 5
        var magnitude = Math.pow(10, Math.floor(log10(interval)))
        var multiplier = interval / magnitude
        if(multiplier < 2)
            multiplier = 1
        else if (multiplier < 2.5)
            multiplier = 2
        else if (multiplier < 5)
            multiplier = 2.5
        else 
            multiplier = 5
        interval = multiplier * magnitude
        this.yInterval = interval
    }
    
    function setUpChartInfo(values){
        getMinValue(values)
        getMaxValue(values)
        getNiceYInterval()
        getMinValueWithInterval()
        getMaxValuesWithInterval()
        this.scale = this.height/(this.max - this.min)
        this.xAxisHeight = this.scale * this.max
        var add = 5 - values.length%5
        add = add < 5 ? add : 0;
        for (var i = 0; i < add; ++i)
            values.push(0)
    }
    
    function getBackgroundStringForValues(values){
        var rect = '<rect x=""' + this.offsetX + '"" y=""' + this.offsetY + '"" width=""' + this.width + '"" height=""' + this.height + '"" style=""fill:rgb(230,230,230);"" />'
        return rect
    }
    
    function getStringForVerticalGuide(index, values){
        var x = parseInt(this.offsetX + (this.width / values.length)*index)
        var guideLine = '<line x1=""' + x + '"" y1=""' + this.offsetY + '"" x2=""' + x + '"" y2=""' + (this.height + this.offsetY) + '"" style=""stroke:rgb(200,200,200);stroke-width:2"" />'
        return guideLine
    }
    
    function getLabelStringForXValue(label, index, values){
        if (label === undefined) return ''
        var span = hiddenSpan
        span.innerHTML = label
        span.style.fontSize = this.fontSize + 'px'
        
        var x = this.offsetX + (this.width / values.length)*(index+0.5) - span.offsetHeight/2
        var y = this.offsetY + this.xAxisHeight + span.offsetHeight
        var text = '<text x=""' + x + '"" y=""' + y + '"" transform=""rotate(45 ' + x + ','+ y + ')"" style=""font-family:sans-serif;font-size:' + this.fontSize + 'px;"">' + label + '</text>'
        return text
    }
    
    function getStringForHorizontalGuide(index) {
        var y = Math.round(this.xAxisHeight + this.offsetY - index*this.scale)
        var guideLine = '<line x1=""' + this.offsetX + '"" y1=""' + y + '"" x2=""' + (this.offsetX + this.width) + '"" y2=""' + y + '"" style=""stroke:rgb(200,200,200);stroke-width:2"" />'
        return guideLine
    }
    
    function getLabelStringForYValue(index){
        var span = hiddenSpan
        span.innerHTML = numberAsString(index)
        span.style.fontSize = this.fontSize + 'px'
        
        var x = this.offsetX  - span.offsetWidth - 5
        var y = this.xAxisHeight + this.offsetY - index*this.scale + this.fontSize/2
        var text = '<text x=""' + x + '"" y=""' + y + '"" style=""font-family:sans-serif;font-size:' + this.fontSize + 'px;"">' + numberAsString(index) + '</text>'
        return text
    }
    
    function getStringForGuidelines(labels, values){
        var guideString = ''
        
        for (var i = 0; i < values.length; ++i)
            guideString += getLabelStringForXValue(labels[i], i, values)
            
        for (var i = 5; i < values.length; i += 5)
            guideString += getStringForVerticalGuide(i, values)
        
        guideString += getLabelStringForYValue(this.min - this.min % this.yInterval)
        for (i = this.min + this.yInterval - this.min % this.yInterval; i < this.max; i += this.yInterval){
             guideString += getStringForHorizontalGuide(i)
             guideString += getLabelStringForYValue(i)
        }
        guideString += getLabelStringForYValue(this.max + this.max % this.yInterval)
        
        return guideString
    }
    
    function getAxesStringForValues(values){
        var axesString = ''
        
        axesString += '<line x1=""' + this.offsetX + '"" y1=""' + (this.xAxisHeight + this.offsetY) + '"" x2=""' + (this.width + this.offsetX) + '"" y2=""' + (this.xAxisHeight + this.offsetY) + '"" style=""stroke:rgb(238,60,150);stroke-width:2"" />'
        
        axesString += '<line x1=""' + this.offsetX + '"" y1=""' + this.offsetY + '"" x2=""' + this.offsetX + '"" y2=""' + (this.height + this.offsetY) + '"" style=""stroke:rgb(238,60,150);stroke-width:2"" />'
        return axesString
    }
    
    function getColorForIndex(index, length){
        var colors = this.colors
        var interval = (index / length) / (1/(colors.length-1))
        var colorIndex = parseInt(interval)
        if (colorIndex == colors.length - 1)
            --colorIndex
            
        var color = colors[colorIndex]
        var nextColor = colors[colorIndex + 1]
        interval = (interval - colorIndex)
        color.red += parseInt(parseFloat(nextColor.red - color.red)*interval)
        color.green += parseInt(parseFloat(nextColor.green - color.green)*interval)
        color.blue += parseInt(parseFloat(nextColor.blue - color.blue)*interval)
        return '' + color.red + ',' + color.green + ',' + color.blue
    }
    
    function getRectStringForValue(value, index, length){
        var color = getColorForIndex(index, length)
        var width = this.width / length
        var height = this.scale * value
        var originX = this.offsetX + width * index
        var originY = this.xAxisHeight - height + this.offsetY
        if (height < 0){
            originY = this.xAxisHeight + this.offsetY
            height = -height
        }
        var rect = '<rect x=""' + originX + '"" y=""' + originY + '"" width=""' + width + '"" height=""' + height + '"" style=""fill:rgb(' + color + ');stroke-width:1px;stroke:rgb(' + color + ')"" />'
        return rect
    }
    
    function getRectStringsForValues(values){
        var rects = ''
        for (var i = 0; i < values.length; i++){
            rects += getRectStringForValue(values[i], i, values.length)
        }
        return rects
    }
    
    values = []
    labels = []
    for (var key in items){
        values.push(items[key])
        labels.push(key)
    }
    
    setUpChartInfo(values)
    
    var svgString = '<svg xmlns=""http://www.w3.org/2000/svg"" width=""' + (this.width + this.offsetX + 100) + 'px"" height=""' + (this.height + this.offsetY + 100) + 'px"">'
    svgString += getBackgroundStringForValues(values)
    svgString += getRectStringsForValues(values)
    svgString += getStringForGuidelines(labels, values)
    svgString += getAxesStringForValues(values)
    svgString += ""</svg>""
    
    hiddenSpan.parentElement.removeChild(hiddenSpan)
    
    return svgString
}
]]>";
        }

        //Generates a [width]x[height] pie chart.  Slices over a certain limit will get grouped into the 'Other' category
        private string getPieChartJS(int width, int height)
        {
            // The pie is drawn in a square whose side is the smaller of the two sizes: for 300 by
            // 200 the side is 200, giving an outer radius of 90, an inner ring radius of 40 and a
            // centre radius of 15 in the script.
            int min = width<height ? width : height;
            // pieChart(costs, incomes) sorts each object's entries by value, keeps the largest
            // nine cost slices and five income slices with the rest summed into an "Other" slice,
            // shades each set in steps from a base colour towards half of it, and turns each
            // slice's share of the total into an angle. Costs fill the outer ring; incomes, when
            // given, fill an inner ring. A slice label shrinks down to half its font size, then is
            // cut with "..." until a hidden span measures it as fitting.
            return @"<![CDATA[
function pieChart(
    costs, incomes){
    var hiddenSpan = document.createElement('span')
    hiddenSpan.style.position = 'absolute'
    hiddenSpan.style.visibility = 'hidden'
    document.body.appendChild(hiddenSpan)
    var outerCircle = {
        x: " + min / 2 + @",
        y: " + min / 2 + @",
        r: " + (min / 2 - 10) + @"
    }
    var innerCircle = {
        x: outerCircle.x,
        y: outerCircle.y,
        r: (outerCircle.r + 10)/2 - 10
    }
    var centerCircle = {
        x: outerCircle.x,
        y: outerCircle.y,
        r: (innerCircle.r + 10)/2 - 10
    }

    function setColorOfSlices(slices, red, green, blue){
        var deltaRed   = Math.floor( red / 2 / slices.length )
        var deltaGreen = Math.floor( green / 2 / slices.length )
        var deltaBlue  = Math.floor( blue / 2 / slices.length )
        
        for (var i = 0; i < slices.length; ++i) {
            slices[i].color = twoHexDigits(red) +
                              twoHexDigits(green) +
                              twoHexDigits(blue)
            red -= deltaRed
            green -= deltaGreen
            blue -= deltaBlue
        }
    }
    function twoHexDigits(byte) {
        var hex = '0123456789abcdef'
        return hex[ Math.floor(byte / 16) ] + 
               hex[ byte % 16 ]
    }
    function sort(dict){
        var sorted = []
        for (var key in dict){
            sorted.push({label:key,value:dict[key]})
        }
        sorted.sort(function(a, b){return b.value-a.value})
        return sorted
    }
    function limitNumberOfSlices(limit, slices){
        var total = 0
        if (limit >= slices.length + 1){
            return
        }
        for (var i = limit; i < slices.length; i++){
            total += slices[i].value
        }
        slices.splice(limit,slices.length - limit,
                      {label:'Other', value:total})
    }
    function getTotalOfSlices(slices){
        var total = 0
        for (var i = 0; i < slices.length; ++i){
            var slice = slices[i]
            total += slice.value
        }
        return total
    }
    function getAnglesForSlices(slices){
        var startAngle = 0.0
        var total = getTotalOfSlices(slices)
        for (var i = 0; i < slices.length; ++i){
            var slice = slices[i]
            var angle = (slice.value/total) * 2.0 * Math.PI
            slice.angle = angle
            slice.startAngle = startAngle
            startAngle += angle
        }
    }
    function getStringForSlices(slices, circle) {
        var slicesString = """"
        for (var i = 0; i < slices.length; ++i){
            var slice = slices[i]
            slicesString += getSliceString(slice, circle)
        }
        return slicesString
    }

    function getSliceString(slice, circle){
        var x1,x2,y1,y2

        x1 = circle.r * Math.cos(slice.startAngle) + circle.x
        y1 = circle.r * Math.sin(slice.startAngle) + circle.y

        x2 = circle.r * Math.cos(slice.startAngle + slice.angle) + circle.x
        y2 = circle.r * Math.sin(slice.startAngle + slice.angle) + circle.y


        var d = 'M' + circle.x + ',' + circle.y + ' L' + x1 + ',' + y1 + '  A' + circle.r + ',' + circle.r + ' 0 ' + ((slice.angle > Math.PI) ? 1 : 0) + ',1 ' + x2 + ',' + y2 + ' z'


        return '<path d=""' + d + '"" style=""fill:#' + slice.color + ';fill-opacity:1;stroke:#ffffff;stroke-width:5;""/>'

    }
    function getCircleString(circle){
        return '<circle cx=""' + circle.x + '"" cy=""' + circle.y + '"" r=""' + circle.r + '"" stroke=""white"" stroke-width=""15"" />'
    }
    
    function getStringForSliceText(slice, outerCircle, innerCircle, fontSize){
        var r = (outerCircle.r + innerCircle.r)/2 - fontSize/2
        
        var label = slice.label
        var span = hiddenSpan
        span.innerHTML = label
        span.style.fontSize = fontSize + 'px'
        
        var lengthAvailable = slice.angle * r * 0.7
        var originalFontSize = fontSize
        while(lengthAvailable < span.offsetWidth && originalFontSize/2 < fontSize){            
            fontSize--
            span.style.fontSize = fontSize + 'px'
        }
        
        while (lengthAvailable < span.offsetWidth){
            label = label.substring(0, label.split('...')[0].length - 1) + '...'
            span.innerHTML = label
            if (label == '...'){
                label = """"
                break
            }       
        }
        
        var x1,x2,y1,y2

        x1 = r * Math.cos(slice.startAngle) + outerCircle.x
        y1 = r * Math.sin(slice.startAngle) + outerCircle.y

        x2 = r * Math.cos(slice.startAngle + slice.angle) + outerCircle.x
        y2 = r * Math.sin(slice.startAngle + slice.angle) + outerCircle.y

        var d = 'M' + x1 + ',' + y1 + '  A' + r + ',' + r + ' 0 ' + 
                ((slice.angle > Math.PI) ? 1 : 0) + ',1 ' + x2 + ',' + y2

        var path = '<path d=""' + d + '"" id=""' + slice.label + fontSize + '"" style=""fill:transparent;""/>'        
        var text = '<text xml:space=""preserve"" style=""font-size:' + fontSize + 'px;font-weight:bold;fill:#ffffff;font-family:sans-serif;"" text-anchor=""middle"" alignment-baseline=""middle"" id=""innerTextOne""> <textPath startOffset=""50%"" xlink:href=""#' + slice.label + fontSize + '""><tspan style=""fill:#ffffff"" id=""tspan4505"">' + label + '</tspan></textPath> </text>'
        return path + text
    }
    
    function getStringForSlicesText(slices, outerCircle, innerCircle, fontSize){
        var slicesTextString = """"
        for (var i = 0; i < slices.length; ++i){
            var slice = slices[i]
            slicesTextString += getStringForSliceText(slice, innerCircle, outerCircle, fontSize)
            }
        return slicesTextString
    }
    
    var costSlices = sort(costs)
    limitNumberOfSlices(9, costSlices)
    var incomeSlices = sort(incomes)
    limitNumberOfSlices(5, incomeSlices)
    
    setColorOfSlices(costSlices, 238, 60, 150)
    setColorOfSlices(incomeSlices, 50, 153, 153)
    
    getAnglesForSlices(costSlices)
    getAnglesForSlices(incomeSlices)

    var svgString = '<svg xmlns=""http://www.w3.org/2000/svg"" width=""" + (min + 20) + @""" height=""" + (min + 20) + @""">'

    svgString += getCircleString(outerCircle)
    svgString += getStringForSlices(costSlices, outerCircle)
    svgString += getStringForSlicesText(costSlices, outerCircle, innerCircle, 50)
    if (incomes){
        svgString += getCircleString(innerCircle)
        svgString += getStringForSlices(incomeSlices, innerCircle)
        svgString += getStringForSlicesText(incomeSlices, innerCircle, centerCircle, 30)
    }
    svgString += '</svg>'    

    hiddenSpan.style.display = 'none'
    
    return svgString
}
]]>";
        }

        //Generates a [width]x[height] line chart of up to 2 series
        private string getLineChartJS(int width, int height)
        {
            // Draws one or two filled line series as SVG. Both series are merged only to find the
            // shared y range, using the same interval rule as the bar chart, and each series is
            // then drawn separately. The x step is width / (longest series length - 1), at least
            // one, so a series with a single point still draws.
            return @"
<![CDATA[
function lineChart(color1, values1, color2, values2) {
    var hiddenSpan = document.createElement('span')
    document.body.appendChild(hiddenSpan)
    
    if (!values2) values2 = []
    
    var temp = values1.slice()
    Array.prototype.push.apply(values1, values2)
    this.allVals = values1
    values1 = temp
    
    this.height = " + height + @"
    this.width = " + width + @"
    this.fontSize = 12
    this.offsetX = 50
    this.offsetY = 60
    this.color1 = color1 ? color1 : 'grey'
    this.color2 = color2 ? color2 : this.color1
    this.dataPointsCount = values1.length > values2.length ? values1.length : values2.length
    
    function numberAsString(val){
        var num = '' + val
        for(var i = num.length - 3; val > 0 ? i > 0 : i > 1; i -= 3)
            num = num.slice(0, i) + ',' + num.slice(i, num.length)
        return num
    }
    
    function log10(val) {
        return Math.log(val) / Math.LN10;
    }
    
    function getMaxValue(values){
        var biggest = values[0]
        for (var i = 1; i < values.length; i++){
            if (values[i] > biggest)
                biggest = values[i]
        }
        this.max = biggest
    }
    
    function getMinValue(values){
        var smallest = values[0]
        for (var i = 1; i < values.length; i++){
            if (values[i] < smallest)
                smallest = values[i]
        }
        this.min = smallest
    }
    
    function getMinValueWithInterval(){
        var val = this.min
        if (val > 0)
            val = 0
        else {
            var add = val % this.yInterval
            val -= add == 0 ? 0 : this.yInterval + add;
        }
        this.min = val
    }
    
    function getMaxValuesWithInterval(){
        var val = this.max
        if (val < 0)
            val = 0
        else {
            var add = val % this.yInterval
            val += add == 0 ? 0 : this.yInterval - add;
        }
        this.max = val
    }
    
    function getNiceYInterval(){
        var range = this.max - this.min
        var interval = range / 5
        var magnitude = Math.pow(10, Math.floor(log10(interval)))
        var multiplier = interval / magnitude
        if(multiplier < 2)
            multiplier = 1
        else if (multiplier < 2.5)
            multiplier = 2
        else if (multiplier < 5)
            multiplier = 2.5
        else 
            multiplier = 5
        interval = multiplier * magnitude
        this.yInterval = interval
    }
    
    function setUpChartInfo(){
        var values = this.allVals
        getMinValue(values)
        getMaxValue(values)
        getNiceYInterval()
        getMinValueWithInterval()
        getMaxValuesWithInterval()
        this.scale = this.height/(this.max - this.min)
        this.xAxisHeight = this.scale * this.max
    }
    
    function getBackgroundString(){
        var background = '<rect x=""' + this.offsetX + '"" y=""' + this.offsetY + '"" width=""' + this.width + '"" height=""' + this.height + '"" style=""fill:rgb(230,230,230)"" />'
        background += getStringForGuidelines(this.allVals)
        return background
    }
    
    function getForegroundString(){
        var fore = '<rect x=""' + Math.round(this.offsetX) + '"" y=""' + Math.round(this.offsetY) + '"" width=""' + Math.round(this.width) + '"" height=""' + Math.round(this.height) + '"" style=""fill:none;stroke:black;stroke-width:1px"" />'
        fore += getAxesString()
        fore += getStringForLabels(this.allVals)
        return fore
    }
    
    function getLabelStringForXValue(index, values){
        var span = hiddenSpan
        span.innerHTML = index
        var width = this.width / values.length
        span.style.fontSize = this.fontSize + 'px'
        var x = this.offsetX + (this.width / values.length)*index + (width*index/values.length) - span.offsetWidth/2
        var y = this.offsetY + this.xAxisHeight + span.offsetHeight
        var text = '<text x=""' + x + '"" y=""' + y + '"" style=""font-family:sans-serif;font-size:' + this.fontSize + 'px;"">' + (index + 1) + '</text>'
        return text
    }
    
    function getStringForHorizontalGuide(index) {
        var y = Math.round(this.xAxisHeight + this.offsetY - index*this.scale)
        var guideLine = '<line x1=""' + this.offsetX + '"" y1=""' + y + '"" x2=""' + Math.round(this.offsetX + this.width) + '"" y2=""' + y + '"" style=""stroke:rgb(200,200,200);stroke-width:1"" />'
        return guideLine
    }
    
    function getLabelStringForYValue(index){
        var span = hiddenSpan
        span.innerHTML = numberAsString(index)
        span.fontSize = this.fontSize + 'px'
        var x = this.offsetX  - span.offsetWidth - 5
        var y = this.xAxisHeight + this.offsetY - index*this.scale + this.fontSize/2
        var text = '<text x=""' + x + '"" y=""' + y + '"" style=""font-family:sans-serif;font-size:' + this.fontSize + 'px;"">' + numberAsString(index) + '</text>'
        return text
    }
    
    function getStringForGuidelines(values){
        var guideString = ''
        for (i = this.min + this.yInterval - this.min % this.yInterval; i < this.max; i += this.yInterval)
             guideString += getStringForHorizontalGuide(i)
        return guideString
    }
    
    function getStringForLabels(values){
        var guideString = ''
        guideString += getLabelStringForYValue(this.min - this.min % this.yInterval)
        for (i = this.min + this.yInterval - this.min % this.yInterval; i < this.max; i += this.yInterval)
             guideString += getLabelStringForYValue(i)
        guideString += getLabelStringForYValue(this.max + this.max % this.yInterval)
        hiddenSpan.innerHTML = '###'
        var howMany = Math.floor(this.width / hiddenSpan.offsetWidth)
        for (var i = 1; i < values.length-1; i += Math.max(1, Math.round(values.length/howMany)))
            guideString += getLabelStringForXValue(i, values)
        return guideString
    }
    
    function getAxesString(values){
        var axesString = ''
        
        axesString += '<line x1=""' + this.offsetX + '"" y1=""' + (this.xAxisHeight + this.offsetY) + '"" x2=""' + (this.width + this.offsetX) + '"" y2=""' + (this.xAxisHeight + this.offsetY) + '"" style=""stroke:black;stroke-width:1"" />'
        
        axesString += '<line x1=""' + this.offsetX + '"" y1=""' + this.offsetY + '"" x2=""' + this.offsetX + '"" y2=""' + (this.height + this.offsetY) + '"" style=""stroke:black;stroke-width:1"" />'
        return axesString
    }
    
    function getPathForValues(values, color){
        var width = this.width / Math.max(this.dataPointsCount - 1, 1)
        
        
        var height = this.scale * values[0]
        var originY = this.xAxisHeight - height + this.offsetY
        
        var path = '<path d=""M' + this.offsetX + ' ' + (this.xAxisHeight + this.offsetY)
        for (var i = 0; i < values.length; i++){
            var height = this.scale * values[i]
            var originY = this.xAxisHeight - height + this.offsetY
            path += ' L' + Math.round(this.offsetX + width*i) + ' ' + Math.round(originY)
        }
        path += ' L ' + Math.round(this.offsetX + (i - 1)*width) + ' ' + Math.round(this.xAxisHeight + this.offsetY)
        path += ' L ' + Math.round(this.offsetX) + ' ' + Math.round(this.xAxisHeight + this.offsetY)
        return path + '"" stroke=""black"" stroke-width=""1"" fill=""' + color + '""/>'
    }
    
    setUpChartInfo()
    
    var svgString = '<svg xmlns=""http://www.w3.org/2000/svg"" width=""' + (this.width + this.offsetX + 5) + 'px"" height=""' + (this.height + this.offsetY + this.fontSize + 5) + 'px"">'
    svgString += getBackgroundString()
    svgString += getPathForValues(values1, color1)
    if (values2.length > 0)
        svgString += getPathForValues(values2, color2)
    svgString += getForegroundString()
    svgString += ""</svg>""
    
    hiddenSpan.parentElement.removeChild(hiddenSpan)
    
    return svgString
}
]]>
";
        }


        /// <summary>
        /// Records one group of a band collection: its Level, the context enclosing its loop, which
        /// the footer band uses, and its group template, whose loop receives sort keys from the
        /// group below and from the detail band.
        /// </summary>
        private class XslGroup
        {
            public int Level;
            /// <summary>
            /// The stack top from before the group pushed its loop path.
            /// </summary>
            public string Context;
            /// <summary>
            /// The group template holding the header call and the loop; its first xsl:for-each
            /// child is where sort keys are inserted.
            /// </summary>
            public fcXmlElement Template;
            public XslGroup(int level, string context, fcXmlElement template)
            {
                Level = level;
                Context = context;
                Template = template;
            }
        }

        /// <summary>
        /// Turns a GroupField into the three attributes of an xsl:sort: a select relative to the
        /// given context, the lower-cased sort order, and number or text from the column type.
        /// </summary>
        private class XslGroupField
        {
            private GroupField groupField;
            private string context;

            public string Select;
            public string Order;
            public string DataType;

            public GroupField GroupField
            {
                get { return groupField; }
            }

            public XslGroupField(GroupField groupField, string context, XtraReport report)
            {
                this.groupField = groupField;
                this.context = context;
                // Field "DS.Orders.Date" under context "/" stays "Orders/Date", and under context
                // "Orders" becomes "./Date".
                Select = getRelativeXPath(getXPathFromString(groupField.FieldName), context);
                // The SortOrder name lower-cased: Ascending gives "ascending".
                Order = groupField.SortOrder.ToString().ToLower();
                DataType = getDataType(report);
            }

            /// <summary>
            /// Needs a DataSet, DataTable or DataView source whose DataSet holds the field's table
            /// and column, and a FieldName with at least one '.'; otherwise the lookups below
            /// throw.
            /// </summary>
            private string getDataType(XtraReport report)
            {
                DataSet set = null;
                if (report.DataSource is DataSet)
                {
                    set = report.DataSource as DataSet;
                }
                else if (report.DataSource is DataTable)
                {
                    set = (report.DataSource as DataTable).DataSet;
                }
                else if (report.DataSource is DataView)
                {
                    set = (report.DataSource as DataView).Table.DataSet;
                }
                string[] sep = groupField.FieldName.Split('.');
                string tbl = sep[sep.Length - 2];
                string col = sep[sep.Length - 1];

                DataTable table = set.Tables[tbl];
                Type t = table.Columns[col].DataType;
                // Only Double columns sort as numbers; every other column type sorts as text.
                switch (t.Name.ToLower())
                {
                    case "double":
                        return "number";
                    default:
                        return "text";
                }
            }
        }
    }
}

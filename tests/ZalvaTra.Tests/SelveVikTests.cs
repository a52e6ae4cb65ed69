/*
 * Tests the SelveVik report node and the controls around it. Covered are turning a column data
 * spec into SQL with joins, filters, sort and aggregates; round-tripping that spec and report
 * layouts; flattening appraisal XML into tables; exports; the HTML and Spreadsheet XSLT built from
 * a layout; and the criteria grid, combo, varying table, shape and mail helpers. Private members
 * are reached by reflection through CallPrivate or GetMethod, so renaming them breaks these tests
 * at run time, not at compile time.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Xsl;
using DevExpress.XtraReports.UI;
using SelveVik;
using Xunit;

namespace ZalvaTra.Tests
{
    public class SelveVikTests
    {
        /// <summary>
        /// The spec names the base table Orders and then three columns. The first is plain, the
        /// second follows a link from CustomerId to Customers.Id, and the third follows that link
        /// and then RegionId to Regions.Id. A · link gives an inner join and a ° link a left outer
        /// join.
        /// </summary>
        private static fcReportNode OrdersReport()
        {
            fcReportNode node = new fcReportNode();
            node.DataSpec = "Orders:Total,(CustomerId·Customers·Id)Name,(CustomerId·Customers·Id)(RegionId°Regions°Id)Region";
            return node;
        }

        /// <summary>
        /// Finds a non-public instance method by name alone, so an overloaded or renamed method
        /// makes the call throw.
        /// </summary>
        private static object CallPrivate(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        [Fact]
        public void SelectStatementJoinsFiltersAndSorts()
        {
            // Min becomes a >= bound and Descending becomes DESC. Each CRLF-separated Include line
            // becomes an item of an in list, with its quote doubled.
            fcReportNode node = OrdersReport();
            node.Columns[0].Min = "100";
            node.Columns[0].Order = fcReportColumn.SortOrder.Descending;
            node.Columns[1].Include = "Ann\r\nO'Neil";
            string sql = node.SelectStatement();

            Assert.Equal(3, node.Columns.Count);
            // Linked columns are renamed with their link path as a prefix, and that name is also
            // the result alias.
            Assert.Equal("CustomerId·Customers·Name", node.Columns[1].Name);
            Assert.StartsWith("Select       base.[Total] as [Total], c1.[Name] as [CustomerId·Customers·Name], r1.[Region] as [CustomerId·Customers·RegionId·Regions·Region]", sql);
            // The table reached twice is joined once, and the second join starts from its alias.
            Assert.Contains("\r\nfrom        Orders as base\r\ninner join  Customers as c1 on base.[CustomerId] = c1.[Id]\r\nleft outer join Regions as r1 on c1.[RegionId] = r1.[Id]", sql);
            // Counting "Customers as" checks that the Customers join shared by two columns is
            // written only once.
            Assert.Equal(1, sql.Split(new[] { "Customers as" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("where       base.[Total] >= '100'\r\n        and c1.[Name] in ('Ann', 'O''Neil')", sql);
            Assert.EndsWith("order by    [Total] DESC;", sql);
        }

        [Fact]
        public void CustomExpressionsAndAggregatesWrapTheInnerSelect()
        {
            // Adding a custom-expression column makes the statement select from the base query as
            // results and apply the expression and its Max bound outside it. The Count column
            // moves into its own subquery, which keeps its join to Customers and is cross joined
            // as agg0.
            fcReportNode node = OrdersReport();
            fcReportColumn custom = new fcReportColumn { Name = "Double", CustomSqlExpression = "[Total] * 2", Max = "10" };
            node.Columns.Append(custom);
            node.Columns[1].Aggregate = "Count";
            string sql = node.SelectStatement();

            Assert.StartsWith("Select       results.*, agg0.[CustomerId·Customers·Name], ([Total] * 2) as [Double]\r\nfrom\t(\r\nselect\tbase.[Total] as [Total]", sql);
            Assert.Contains(")\tas results\r\ncross join  (select Count(c1.[Name]) as [CustomerId·Customers·Name] from Orders as base\r\ninner join  Customers as c1 on base.[CustomerId] = c1.[Id]) as agg0", sql);
            Assert.Contains("\r\nwhere       ([Total] * 2) <= '10'", sql);
        }

        [Fact]
        public void DataSpecRoundTripKeepsColumnsJoinsAndCriteria()
        {
            fcReportNode node = OrdersReport();
            // Exclude gets XML-special characters and a line break, which the XML form returned by
            // DataSpec must escape and keep.
            node.Columns[1].Exclude = "<none> & \"all\"\r\nx";
            node.Columns[0].Order = fcReportColumn.SortOrder.Ascending;
            string spec = node.DataSpec;
            Assert.StartsWith("<ReportDataDefinition>", spec);

            fcReportNode copy = new fcReportNode();
            // Assigning that XML back must give an identical SELECT, and column 2 keeps its full
            // path AutoName and the ° join type.
            copy.DataSpec = spec;
            Assert.Equal(node.SelectStatement(), copy.SelectStatement());
            Assert.Equal("CustomerId·Customers·RegionId·Regions·Region", copy.Columns[2].AutoName);
            Assert.Equal("°", copy.Columns[2].Links.JoinType);
        }

        [Fact]
        public void LayoutFilesRoundTrip()
        {
            fcReportNode node = OrdersReport();
            node.Name = "Sales";
            node.LoadAll();
            XtraReport report = (XtraReport)node.Report;
            report.Bands.Add(new DetailBand());
            report.Bands[0].Controls.Add(new XRLabel { Name = "lblTotal", Text = "Total" });

            // .repx: the layout carries the data spec.
            fcReportNode repx = new fcReportNode();
            // Copying the .repx bytes to a fresh node restores the base table and the SQL along
            // with the band and label.
            repx.ReportLayout = node.ReportLayout;
            Assert.Equal("Orders", repx.BaseTable);
            Assert.Equal(node.SelectStatement(), repx.SelectStatement());
            Assert.Equal("Total", ((XtraReport)repx.Report).Bands[0].Controls[0].Text);

            // .drabetroReport without an owner attribute.
            string file = node.ReportLayoutSaveFile;
            Assert.DoesNotContain("owner=", file.Substring(0, file.IndexOf('>')));
            fcReportNode saved = new fcReportNode();
            saved.LoadAll();
            saved.ReportLayoutSaveFile = file;
            Assert.Equal("Sales", saved.Name);
            Assert.Equal(node.SelectStatement(), saved.SelectStatement());
            Assert.Equal("Total", ((XtraReport)saved.Report).Bands[0].Controls[0].Text);

            // A report without data still brings its layout back.
            fcReportNode blank = new fcReportNode();
            blank.LoadAll();
            ((XtraReport)blank.Report).Bands.Add(new DetailBand());
            ((XtraReport)blank.Report).Bands[0].Controls.Add(new XRLabel { Name = "lblTitle", Text = "Title" });
            fcReportNode reloaded = new fcReportNode();
            reloaded.ReportLayout = blank.ReportLayout;
            Assert.Equal("Title", ((XtraReport)reloaded.Report).Bands[0].Controls[0].Text);

            // XML that is not a save file is taken as a layout, once.
            fcReportNode other = new fcReportNode();
            other.ReportLayout = Encoding.UTF8.GetBytes("<Layout/>");
            Assert.Empty(((XtraReport)other.Report).Bands);
        }

        [Fact]
        public void AppraisalXmlRowsBecomeTables()
        {
            DataTable rows = new DataTable();
            rows.Columns.Add("xml", typeof(string));
            rows.Rows.Add("<cBusinessAppraisal><Unit name=\"A\" area=\"12.5\" built=\"2001-02-03\"/><Unit name=\"B\" area=\"n/a\" built=\"2002-03-04\"/><Note>first text</Note></cBusinessAppraisal>");
            // ProcessDataTable spreads the row's xml column into a DataSet. Each table is named by
            // its element path, child first and then its ancestors, separated by slashes, and
            // attributes become @-prefixed columns.
            DataTable table = (DataTable)CallPrivate(new fcReportNode(), "ProcessDataTable", rows);

            DataTable units = table.DataSet.Tables["Unit/cBusinessAppraisal"];
            Assert.Equal(2, units.Rows.Count);
            Assert.Equal("A", units.Rows[0]["@name"]);
            // Both built values parse as dates, so that column becomes DateTime. The area column
            // turns to text, and 12.5 keeps its written form.
            Assert.Equal(typeof(DateTime), units.Columns["@built"].DataType);
            // A value that is not a number turns the column to text and is kept.
            Assert.Equal(typeof(string), units.Columns["@area"].DataType);
            Assert.Equal("n/a", units.Rows[1]["@area"]);
            Assert.Equal("12.5", units.Rows[0]["@area"]);
            // An element's own text is its _value.
            Assert.Equal("first text", table.DataSet.Tables["Note/cBusinessAppraisal"].Rows[0]["_value"]);
        }

        [Fact]
        public void AppraisalIsFoundUnderOtherElements()
        {
            DataTable rows = new DataTable();
            rows.Columns.Add("xml", typeof(string));
            // XML of another shape ends (with an error) instead of searching without end.
            rows.Rows.Add("<cVisit guest=\"Odile Brant\"><room number=\"12\"/></cVisit>");
            // The 10-second wait makes a search that never ends fail the test instead of hanging
            // it. WaitAny returns 0 only if the task finished in time.
            Task search = Task.Run(() => CallPrivate(new fcReportNode(), "ProcessDataTable", rows));
            Assert.Equal(0, Task.WaitAny(new[] { search }, 10000));
            Assert.True(search.IsFaulted);

            // When cBusinessAppraisal sits below another root, after a sibling, the table names
            // carry the extra ancestor.
            rows.Rows[0][0] = "<Appraisals><Batch/><cBusinessAppraisal clientName=\"Odile\"><Unit name=\"A\"/></cBusinessAppraisal></Appraisals>";
            DataTable table = (DataTable)CallPrivate(new fcReportNode(), "ProcessDataTable", rows);
            Assert.Equal("Odile", table.DataSet.Tables["cBusinessAppraisal/Appraisals"].Rows[0]["@clientName"]);
            Assert.Equal("A", table.DataSet.Tables["Unit/cBusinessAppraisal/Appraisals"].Rows[0]["@name"]);
        }

        [Fact]
        public void ReportsExportToEveryFormat()
        {
            fcReportNode node = new fcReportNode();
            node.LoadAll();
            XtraReport report = (XtraReport)node.Report;
            report.Bands.Add(new DetailBand());
            report.Bands[0].Controls.Add(new XRLabel { Text = "Hello export" });

            // Each export is decoded as text and searched; the PDF is only checked for its header.
            Assert.Contains("Hello export", Encoding.UTF8.GetString(node.Export_HTML("T").ToArray()));
            Assert.Contains("Hello export", Encoding.UTF8.GetString(node.Export_MHT("T").ToArray()));
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(node.Export_PDF("T").ToArray()));
            Assert.Contains("Hello export", Encoding.UTF8.GetString(node.Export_RTF().ToArray()));
            Assert.Contains("Hello export", Encoding.UTF8.GetString(node.Export_Text().ToArray()));
            Assert.Contains("Hello export", Encoding.UTF8.GetString(node.Export_XLS().ToArray()));
            // An argument for a parameter of interface type is passed on as it is.
            System.Collections.ArrayList handlers = new System.Collections.ArrayList();
            Assert.Same(handlers, typeof(fcReportNode).GetMethod("CoerceType", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { handlers, typeof(System.Collections.IList) }));
        }

        private static string Transform(string xslt, string xml)
        {
            // Encoding.UTF8.GetString keeps a byte order mark as U+FEFF, so it is trimmed to let
            // the reader see the XML first.
            XslCompiledTransform transform = new XslCompiledTransform();
            transform.Load(XmlReader.Create(new StringReader(xslt.TrimStart('\uFEFF'))));
            StringWriter output = new StringWriter();
            transform.Transform(XmlReader.Create(new StringReader(xml)), null, output);
            return output.ToString();
        }

        [Fact]
        public void HtmlAndExcelXsltRenderXmlData()
        {
            fcReportNode node = new fcReportNode();
            node.LoadAll();
            XtraReport report = (XtraReport)node.Report;
            // The bound names under Appraisal.Unit/cBusinessAppraisal are turned into paths in the
            // XML, so the three Unit elements supply the rows.
            report.DataMember = "Appraisal.Unit/cBusinessAppraisal";
            DataSet data = new DataSet();
            data.Tables.Add("Unit/cBusinessAppraisal").Columns.AddRange(new[] { new DataColumn("name"), new DataColumn("code"), new DataColumn("area", typeof(int)) });
            report.DataSource = data;
            DetailBand detail = new DetailBand { Name = "detail" };
            report.Bands.Add(detail);
            // The name label, with no Top set, sits above the code label (Top 20) but further
            // right. The Excel check relies on this.
            XRLabel label = new XRLabel { Name = "name", Left = 200 };
            label.DataBindings.Add("Text", null, "Appraisal.Unit/cBusinessAppraisal.name");
            detail.Controls.Add(label);
            XRLabel first = new XRLabel { Name = "code", Left = 10, Top = 20 };
            first.DataBindings.Add("Text", null, "Appraisal.Unit/cBusinessAppraisal.code");
            detail.Controls.Add(first);
            // The first sort added is the primary one.
            detail.SortFields.Add(new GroupField("Appraisal.Unit/cBusinessAppraisal.name"));
            detail.SortFields.Add(new GroupField("Appraisal.Unit/cBusinessAppraisal.code"));
            GroupHeaderBand header = new GroupHeaderBand { Name = "header" };
            header.GroupFields.Add(new GroupField("Appraisal.Unit/cBusinessAppraisal.kind"));
            report.Bands.Add(header);
            GroupFooterBand footer = new GroupFooterBand { Name = "footer" };
            report.Bands.Add(footer);
            // All three units share kind A, so one group holds areas 5, 9 and 5. That gives a
            // maximum of 9 and two distinct values.
            XRLabel max = new XRLabel { Name = "max" };
            max.DataBindings.Add("Text", null, "Appraisal.Unit/cBusinessAppraisal.area");
            max.Summary.Running = SummaryRunning.Group;
            max.Summary.Func = SummaryFunc.Max;
            footer.Controls.Add(max);
            XRLabel distinct = new XRLabel { Name = "distinct" };
            distinct.DataBindings.Add("Text", null, "Appraisal.Unit/cBusinessAppraisal.area");
            distinct.Summary.Running = SummaryRunning.Group;
            distinct.Summary.Func = SummaryFunc.DCount;
            footer.Controls.Add(distinct);
            // A label bound to a plain column names no table.
            XRLabel plain = new XRLabel { Name = "plain", Top = 40 };
            plain.DataBindings.Add("Text", null, "code");
            footer.Controls.Add(plain);
            // A check box is ticked by the value true only.
            XRCheckBox let = new XRCheckBox { Name = "let", Top = 60 };
            let.DataBindings.Add("Checked", null, "Appraisal.Unit/cBusinessAppraisal.let");
            detail.Controls.Add(let);
            // Chart labels reach the script as text.
            XRChart chart = new XRChart { Name = "chart", Top = 80 };
            DevExpress.XtraCharts.Series series = new DevExpress.XtraCharts.Series("Area", DevExpress.XtraCharts.ViewType.Bar) { ArgumentDataMember = "Appraisal.Unit/cBusinessAppraisal.code" };
            series.ValueDataMembers.Add("Appraisal.Unit/cBusinessAppraisal.area");
            chart.Series.Add(series);
            footer.Controls.Add(chart);
            // A second chart of the same kind draws with the first one's script.
            XRChart again = new XRChart { Name = "again", Top = 90 };
            again.Series.Add(new DevExpress.XtraCharts.Series("Area", DevExpress.XtraCharts.ViewType.Bar) { ArgumentDataMember = series.ArgumentDataMember });
            again.Series[0].ValueDataMembers.Add("Appraisal.Unit/cBusinessAppraisal.area");
            footer.Controls.Add(again);
            // A chart without series yet is left out.
            footer.Controls.Add(new XRChart { Name = "empty", Top = 100 });

            string xml = "<cBusinessAppraisal><Unit><kind>A</kind><code>K1</code><name>North</name><area>5</area><let>false</let></Unit><Unit><kind>A</kind><code>K2</code><name>South</name><area>9</area><let>true</let></Unit><Unit><kind>A</kind><code>K&quot;3&lt;b&gt;</code><name>East</name><area>5</area><let>false</let></Unit></cBusinessAppraisal>";
            MemoryStream htmlXslt = new MemoryStream(), excelXslt = new MemoryStream();
            node.ReportSaveLayoutXsltHtml(htmlXslt);
            node.ReportSaveLayoutXsltExcel(excelXslt);
            string html = Transform(Encoding.UTF8.GetString(htmlXslt.ToArray()), xml);
            Assert.Contains("North", html);
            Assert.Contains("South", html);
            Assert.Contains(">9<", html);
            Assert.Contains(">2<", html);
            // Sorting on name gives the order East, North, South.
            Assert.True(html.IndexOf("East") < html.IndexOf("North"));
            // Only the second unit's let is true, so exactly one box is checked.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(html, "checked"));
            // The argument K"3<b> reaches the chart script as an escaped string paired with its
            // area 5, never raw.
            Assert.Contains("\"K&quot;3&lt;b&gt;\" : 5", html);
            Assert.DoesNotContain("K\"3<b>", html);
            Assert.Contains("again').innerHTML = barChart(", html);
            // A path is relative only below whole segments of its context.
            MethodInfo relative = typeof(fcReportNode).Assembly.GetType("SelveVik.XtraReportXsltBuilder").GetMethod("getRelativeXPath", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal("OrderLines/Qty", relative.Invoke(null, new object[] { "OrderLines/Qty", "Order" }));
            Assert.Equal("./Qty", relative.Invoke(null, new object[] { "Order/Qty", "Order" }));

            string excel = Transform(Encoding.UTF8.GetString(excelXslt.ToArray()), xml);
            Assert.Contains("South", excel);
            // Integer columns are numbers.
            Assert.Contains("Type=\"Number\"", excel);
            // Rows run top to bottom, whatever their left.
            Assert.True(excel.IndexOf("North") < excel.IndexOf("K1"));

            // A second group level on the same table loops over each of its rows.
            GroupHeaderBand outer = new GroupHeaderBand { Name = "outer", Level = 1 };
            outer.GroupFields.Add(new GroupField("Appraisal.Unit/cBusinessAppraisal.kind"));
            report.Bands.Add(outer);
            MemoryStream nested = new MemoryStream();
            node.ReportSaveLayoutXsltHtml(nested);
            Assert.Contains("East", Transform(Encoding.UTF8.GetString(nested.ToArray()), xml));
        }

        [Fact]
        public void FilterCriteriaKeepNamesUnique()
        {
            // Each name already taken gets the next numeric suffix.
            fcFilterCriteria criteria = new fcFilterCriteria();
            criteria.Append(new fcReportColumn { Name = "Total" });
            criteria.Append(new fcReportColumn { Name = "Total" });
            criteria.Append(new fcReportColumn { Name = "Total" });
            Assert.Equal("Total2", criteria[1].Name);
            Assert.Equal("Total3", criteria[2].Name);
        }

        [Fact]
        public void CriteriaGridTakesAnyTextForAColumnOfUnknownType()
        {
            using (System.Windows.Forms.Form form = new System.Windows.Forms.Form())
            {
                // The grid is on a shown form so the view can open an in-place editor on the
                // focused cell.
                fcCriteriaGrid grid = new fcCriteriaGrid { Dock = System.Windows.Forms.DockStyle.Fill };
                form.Controls.Add(grid);
                form.Show();
                fcFilterCriteria criteria = new fcFilterCriteria();
                // A custom expression leaves the column type unknown, so Include takes the free
                // text high and PostEditor succeeds.
                criteria.Append(new fcReportColumn { Name = "Margin", CustomSqlExpression = "Total - Cost" });
                grid.Columns = criteria;
                // gridView1, colInclude and the view's editor are private fields read through
                // ControlsTests.Field. txtMultiline_Validating is a private handler raised with a
                // null sender.
                var view = (DevExpress.XtraGrid.Views.Grid.GridView)ControlsTests.Field(grid, "gridView1");
                view.FocusedRowHandle = 0;
                view.FocusedColumn = (DevExpress.XtraGrid.Columns.GridColumn)ControlsTests.Field(grid, "colInclude");
                view.ShowEditor();
                ((System.Windows.Forms.Control)ControlsTests.Field(view, "editor")).Text = "high";
                Assert.True(view.PostEditor());
                // A null editing value validates as no text.
                view.HideEditor();
                System.ComponentModel.CancelEventArgs leave = new System.ComponentModel.CancelEventArgs();
                ControlsTests.Raise(grid, "txtMultiline_Validating", null, leave);
                Assert.False(leave.Cancel);
            }
        }

        [Fact]
        public void VariesByYearTableListsTheYearsOfEachRecord()
        {
            DataSet data = new DataSet();
            // Each answer row gives a unit ID, a name matching the row label Rent, a last year and
            // an answer.
            data.Tables.Add("Units").Columns.Add("ID");
            data.Tables["Units"].Rows.Add("A");
            data.Tables["Units"].Rows.Add("B");
            DataTable years = data.Tables.Add("UnitTypesVariesByYear");
            years.Columns.AddRange(new[] { new DataColumn("aaAppraisalTenureID"), new DataColumn("aqFqName"), new DataColumn("aaToYear", typeof(int)), new DataColumn("aaAnswer") });
            // The first unit has no yearly answers; the second has two.
            years.Rows.Add("B", "Rent", 5, "100");
            years.Rows.Add("B", "Rent", 10, "120");
            XtraReport report = new XtraReport { DataSource = data, DataMember = "Units" };
            DetailBand detail = new DetailBand();
            report.Bands.Add(detail);
            VariesByYearTable table = new VariesByYearTable();
            XRTableRow rent = new XRTableRow();
            XRTableCell answer = new XRTableCell { Width = 80 };
            answer.DataBindings.Add("Text", null, "Units.Rent");
            rent.Cells.Add(new XRTableCell { Width = 80, Text = "Rent" });
            rent.Cells.Add(answer);
            table.Rows.Add(rent);
            detail.Controls.Add(table);
            report.CreateDocument();

            // Building the document grows the table from one row to three. The third row covers
            // years 6 to 10, starting one after the earlier last year 5, with 120 in its last
            // cell.
            Assert.Equal(3, table.Rows.Count);
            Assert.Equal("6 to 10", table.Rows[2].Cells[0].Text);
            Assert.Equal("", table.Rows[2].Cells[1].Text);
            Assert.Equal("120", table.Rows[2].Cells[2].Text);
        }

        [Fact]
        public void ImageComboFindsEachOfThreeOptions()
        {
            fcImageCombo combo = new fcImageCombo();
            // The same three options are added in four different sequences, and each one must be
            // found by its text in every sequence.
            string[] orders = { "Cherry,Apple,Banana", "Banana,Cherry,Apple", "Apple,Cherry,Banana", "Cherry,Banana,Apple" };
            foreach (string order in orders)
            {
                combo.BeginSetOptions();
                foreach (string fruit in order.Split(','))
                    combo.AddOption(fruit.ToUpper(), fruit);
                combo.EndSetOptions();
                foreach (string fruit in order.Split(','))
                {
                    combo.SelectedText = "";
                    combo.SelectedText = fruit;
                    Assert.Equal(fruit.ToUpper(), combo.SelectedItem);
                }
            }

            // Escape in a list opened again goes back to the pick made before that opening.
            using (System.Windows.Forms.Form form = new System.Windows.Forms.Form())
            {
                form.Controls.Add(combo);
                form.Show();
                combo.SelectedText = "Apple";
                combo.Popup();
                combo.SelectedText = "Banana";
                combo.Popdown();
                combo.Popup();
                CallPrivate(combo, "imageListBox_KeyDown", null, new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Escape));
                Assert.Equal("BANANA", combo.SelectedItem);
            }

            // A member, a cleared member, an image formula and a display formula set after the options rebuild their texts.
            combo.DisplayMember = "Length";
            combo.DisplayMember = null;
            combo.ImageFormula = o => 0;
            combo.DisplayFormula = o => "x" + o;
            combo.SelectedText = "";
            combo.SelectedText = "xAPPLE";
            Assert.Equal("APPLE", combo.SelectedItem);
        }

        [Fact]
        public void ShadedShapeDrawsItsGradientThroughItsBrick()
        {
            XtraReport report = new XtraReport();
            DetailBand detail = new DetailBand { Height = 100 };
            report.Bands.Add(detail);
            // The shading is red to red at full opacity with no corner radius. A pixel 50 in from
            // the top-left margin corner must come out pure red.
            fcReportShape shape = new fcReportShape { Left = 0, Top = 0, Width = 100, Height = 100, ShadingCornerRadius = 0 };
            shape.ShadingType = fcShaderType.Vertical;
            shape.ShadingStartColour = Color.Red;
            shape.ShadingEndColour = Color.Red;
            shape.ShadingStartOpacity = 255;
            shape.ShadingEndOpacity = 255;
            detail.Controls.Add(shape);
            report.CreateDocument();

            Bitmap page = new Bitmap(900, 1200);
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                report.PrintingSystem.Pages[0].Draw(g);
            }
            Color c = page.GetPixel((int)report.Margins.Left + 50, (int)report.Margins.Top + 50);
            Assert.Equal(Color.Red.ToArgb(), c.ToArgb());
        }

        [Fact]
        public void DirectSmtpWritesBodyAndAttachments()
        {
            DirectSmtp smtp = new DirectSmtp();
            smtp.From = "a@example.com";
            smtp.To = "b@example.com";
            // A body containing > is still not marked as HTML.
            smtp.Body = "a > b";
            Assert.False(smtp.msg.IsBodyHtml);
            smtp.Body = "Hello";
            // With no attachment, SetupEmailAttachments returns the body base64-encoded and sets a
            // text/plain Content-Type.
            string plain = (string)CallPrivate(smtp, "SetupEmailAttachments");
            Assert.Equal("SGVsbG8=", plain);
            Assert.StartsWith("text/plain", smtp.msg.Headers["Content-Type"]);

            string path = Path.Combine(Path.GetTempPath(), "attachment.txt");
            File.WriteAllText(path, "data");
            // With an attachment, the Content-Type carries a quoted boundary, read here between
            // its first pair of quotes. The text/plain UTF-8 body comes first, then the file
            // base64-encoded under its file name, closed by the boundary followed by --.
            smtp.AddAttachment(path);
            string mixed = (string)CallPrivate(smtp, "SetupEmailAttachments");
            string boundary = smtp.msg.Headers["Content-Type"].Split('"')[1];
            Assert.StartsWith("--" + boundary + "\r\nContent-Type: text/plain; charset=utf-8", mixed);
            Assert.Contains("filename=\"attachment.txt\"\r\n\r\nZGF0YQ==\r\n--" + boundary + "--", mixed);
        }
    }
}

/*
 * Exercises the main window, the source editor and report output through xUnit facts that build
 * real forms and DevExpress reports. Private members are reached through the ControlsTests
 * helpers. Modal dialogs are answered by a WinForms timer that finds the open form by its type
 * name. The answer has to be armed before the action that opens the dialog, because that action
 * blocks until the dialog closes. Descendants walks the control tree, and AnswerFileDialog and
 * EditorCommand build on it to find a dialog's controls and the editor's menu commands.
 */
using System.Linq;
using Xunit;

namespace ZalvaTra.Tests
{
    public class ZalvaTraTests
    {
        [Fact]
        public void MainWindowTakesTheConnectionFromTheCommandLine()
        {
            // Each connection-string part comes as its own argument, and each is expected in its
            // own box of the window.
            using (frmMain form = new frmMain(new[] { "Server=127.0.0.1,14330", "Database=Reports", "User ID=reporter", "Password=secret" }))
            {
                Assert.Equal("127.0.0.1,14330", form.serverTextBox.Text);
                Assert.Equal("Reports", form.databaseComboBox.Text);
                Assert.Equal("reporter", form.loginNameComboBox.Text);
                Assert.Equal("secret", form.passwordTextBox.Text);
            }
        }
    
        [Fact]
        public void CodeContextBarKeepsTheChosenEventAcrossControls()
        {
            using (frmMain form = new frmMain(new string[0]))
            {
                DevExpress.XtraReports.UI.XtraReport report = new DevExpress.XtraReports.UI.XtraReport();
                DevExpress.XtraReports.UI.DetailBand detail = new DevExpress.XtraReports.UI.DetailBand();
                report.Bands.Add(detail);
                detail.Controls.Add(new DevExpress.XtraReports.UI.XRLabel { Name = "first" });
                detail.Controls.Add(new DevExpress.XtraReports.UI.XRLabel { Name = "second" });
                ControlsTests.Field(form, "ri", new SelveVik.fcReportNode { Report = report });
                ctlEditor editor = (ctlEditor)ControlsTests.Field(form, "sourceEditor");
                ControlsTests.Raise(form, "EnumerateReportObjects");
                // An event is chosen with one object selected, then the object is switched; the
                // event must survive the switch, and index 4 must be the label named second.
                editor.EventBarObjectSelectedIndex = 3;
                // The event's index is looked up by name, so the test doesn't depend on the order
                // of the event list.
                editor.EventBarEventSelectedIndex = editor.EventBarEventList.IndexOf(editor.EventBarEventList.Cast<object>().First(p => p.ToString() == "OnPrintOnPage"));
                editor.EventBarObjectSelectedIndex = 4;
                Assert.StartsWith("second ", editor.EventBarSelectedObject.ToString());
                Assert.Equal("OnPrintOnPage", editor.EventBarSelectedEvent.ToString());
            }
        }

        /// <summary>
        /// A new report named r1, as frmMain makes it, with a detail label bound to a row "Ann".
        /// </summary>
        private static SelveVik.fcReportNode AnnReport()
        {
            System.Data.DataTable rows = new System.Data.DataTable();
            rows.Columns.Add("Name");
            rows.Rows.Add("Ann");
            DevExpress.XtraReports.UI.XtraReport report = frmMain.CreateNewReport(rows);
            DevExpress.XtraReports.UI.XRLabel name = new DevExpress.XtraReports.UI.XRLabel { Name = "name" };
            name.DataBindings.Add("Text", null, "Name");
            report.Bands[DevExpress.XtraReports.UI.BandKind.Detail].Controls.Add(name);
            // The report name r1 is expected printed in the preview, while the saved layout keeps
            // the {Report name} placeholder.
            return new SelveVik.fcReportNode { Text = "r1", Report = report, ReportDataSource = rows };
        }

        [Fact]
        public void ACellShorterThanItsTextGrowsAndMovesTheNextRowDown()
        {
            System.Data.DataTable rows = new System.Data.DataTable();
            rows.Columns.Add("Name");
            rows.Rows.Add("Quillfeather Ltd");
            rows.Rows.Add("Brambleworth");
            DevExpress.XtraReports.UI.XtraReport report = frmMain.CreateNewReport(rows);
            // As a field dropped on the detail band: a table of one row, 25 units high.
            DevExpress.XtraReports.UI.XRTable table = new DevExpress.XtraReports.UI.XRTable { Width = 300, Height = 25 };
            DevExpress.XtraReports.UI.XRTableRow row = new DevExpress.XtraReports.UI.XRTableRow { Width = 300 };
            table.Rows.Add(row);
            DevExpress.XtraReports.UI.XRTableCell cell = new DevExpress.XtraReports.UI.XRTableCell { Width = 300 };
            cell.DataBindings.Add("Text", null, "Name");
            row.Cells.Add(cell);
            report.Bands[DevExpress.XtraReports.UI.BandKind.Detail].Height = 25;
            report.Bands[DevExpress.XtraReports.UI.BandKind.Detail].Controls.Add(table);
            // Laying out the document creates the page bricks inspected below, the two rows in
            // table order.
            report.CreateDocument();

            var bricks = report.PrintingSystem.Pages[0].Bricks;
            var first = bricks.First(b => b.Text == "Quillfeather Ltd");
            var second = bricks.First(b => b.Text == "Brambleworth");
            // A 1x1 bitmap only supplies a Graphics to measure with: the first cell must be at
            // least as tall as its text in its own font.
            using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(1, 1))
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image))
                Assert.True(first.Rect.Height >= g.MeasureString(first.Text, first.Font).Height, first.Rect.ToString());
            // The second row must start at or below the first's bottom, so a grown cell never
            // overlaps the next row.
            Assert.True(second.Rect.Top >= first.Rect.Bottom, second.Rect.ToString());
        }

        [Fact]
        public void AReportSavedAfterItsPreviewKeepsItsPlaceholders()
        {
            using (frmMain form = new frmMain(new string[0]))
            {
                SelveVik.fcReportNode ri = AnnReport();
                ControlsTests.Field(form, "ri", ri);
                ControlsTests.Raise(form, "HookupReportEvents", ri);
                ControlsTests.Raise(form, "SelectPreviewTab");
                var pages = ((DevExpress.XtraReports.UI.XtraReport)ri.Report).PrintingSystem.Pages;
                Assert.Contains(pages[0].Bricks, b => b.Text == "r1");
                Assert.Contains(pages[0].Bricks, b => b.Text == "Ann");
                // Saving after the preview checks that printing did not write the report name or
                // row data into the layout.
                System.IO.MemoryStream saved = new System.IO.MemoryStream();
                ri.SaveReportLayout(saved);
                string layout = System.Text.Encoding.UTF8.GetString(saved.ToArray());
                Assert.Contains("{Report name}", layout);
                Assert.Contains("SelveVik.fcDefaultReport", layout);
                // Ann is row data, so its absence shows that data values are not stored in the
                // layout.
                Assert.DoesNotContain("Ann", layout);
            }
        }

        /// <summary>
        /// Answers the next file dialog: its name box takes the file, and the button is pressed.
        /// The Desktop folder is made first: Mono's dialog falls back to it and warns where it is missing.
        /// </summary>
        private static void AnswerFileDialog(System.Windows.Forms.Timer answer, string file, string button)
        {
            System.IO.Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop, System.Environment.SpecialFolderOption.DoNotVerify));
            System.EventHandler tick = null;
            // The handler stops the timer and removes itself on the first dialog it finds. A timer
            // reused for a later dialog therefore fires only its newest handler.
            tick = delegate
            {
                foreach (System.Windows.Forms.Form dialog in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.GetType().Name == "DialogForm").ToArray())
                {
                    answer.Stop();
                    answer.Tick -= tick;
                    // The first drop-down combo box is taken as the name box, and buttons are
                    // matched with ampersands removed, so "&Save" matches "Save".
                    Descendants(dialog).OfType<System.Windows.Forms.ComboBox>().First(c => c.DropDownStyle == System.Windows.Forms.ComboBoxStyle.DropDown).Text = file;
                    Descendants(dialog).OfType<System.Windows.Forms.Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
                }
            };
            answer.Tick += tick;
            // The timer ticks inside the modal dialog's message loop, which is why it starts
            // before the click that opens the dialog.
            answer.Start();
        }

        [Fact]
        public void PreviewShowsInItsTabAndExportsTheRowsFromItsToolbar()
        {
            using (frmMain form = new frmMain(new string[0]))
            using (System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 300 })
            {
                ControlsTests.Field(form, "ri", AnnReport());
                form.Show();
                ControlsTests.Raise(form, "SelectPreviewTab");
                var preview = (System.Windows.Forms.Form)ControlsTests.Field(form, "previewControl");
                // The preview is a Form used as a child control, so it must not be top-level and
                // must sit inside the preview tab.
                Assert.False(preview.TopLevel);
                Assert.Contains(preview, Descendants((System.Windows.Forms.Control)ControlsTests.Field(form, "previewTab")));

                // A fresh GUID in the name keeps test runs from reading each other's files.
                string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "preview-" + System.Guid.NewGuid().ToString("N") + ".html");
                AnswerFileDialog(answer, file, "Save");
                Descendants(preview).OfType<System.Windows.Forms.ToolStrip>().First().Items.Cast<System.Windows.Forms.ToolStripItem>().First(i => i.Text == "HTML").PerformClick();
                // The file is read straight after the click, so the export is expected to be done
                // when the click returns.
                Assert.Contains("Ann", System.IO.File.ReadAllText(file));
            }
        }

        [Fact]
        public void DesignTabListsTheFieldsOfRelatedXmlTables()
        {
            using (frmMain form = new frmMain(new string[0]))
            {
                System.Data.DataSet data = new System.Data.DataSet();
                System.Data.DataTable appraisals = data.Tables.Add("Appraisals");
                appraisals.Columns.Add("id");
                System.Data.DataTable business = data.Tables.Add("cBusinessAppraisal");
                business.Columns.Add("parentid");
                business.Columns.Add("@clientName");
                // The relation joins Appraisals.id to cBusinessAppraisal.parentid and carries the
                // child table's name. The field list is expected to show the child's column under
                // that relation path.
                data.Relations.Add("cBusinessAppraisal", appraisals.Columns["id"], business.Columns["parentid"]);
                SelveVik.fcReportNode ri = new SelveVik.fcReportNode();
                ri.LoadAll();
                ri.DataView = appraisals.DefaultView;
                ControlsTests.Field(form, "ri", ri);
                ControlsTests.Raise(form, "SelectDesignTab");
                var fields = (DevExpress.XtraTreeList.TreeList)ControlsTests.Field(Descendants(form).OfType<DevExpress.XtraReports.UserDesigner.FieldListDockPanel>().First(), "tree");
                var members = new System.Collections.Generic.List<string>();
                System.Action<DevExpress.XtraTreeList.Nodes.TreeListNodes> walk = null;
                // Recurses through every level of the tree, collecting each node's data member
                // path.
                walk = nodes => { foreach (DevExpress.XtraTreeList.Nodes.TreeListNode n in nodes) { members.Add(((DevExpress.XtraReports.Native.DataMemberListNode)n).DataMember); walk(n.Nodes); } };
                walk(fields.Nodes);
                Assert.Contains("cBusinessAppraisal.@clientName", members);
            }
        }

        private static System.Collections.Generic.IEnumerable<System.Windows.Forms.Control> Descendants(System.Windows.Forms.Control parent)
        {
            foreach (System.Windows.Forms.Control c in parent.Controls)
            {
                yield return c;
                // Depth first: each control comes before its own children, then its next sibling.
                foreach (System.Windows.Forms.Control d in Descendants(c)) yield return d;
            }
        }

        [Fact]
        public void ClosingTheMainWindowAsksOnce()
        {
            int asked = 0;
            using (System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 100 })
            using (frmMain form = new frmMain(new string[0]))
            {
                answer.Tick += delegate
                {
                    // Each message box found is counted and answered Yes; setting DialogResult
                    // closes the modal box.
                    foreach (System.Windows.Forms.Form box in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                    {
                        asked++;
                        box.DialogResult = System.Windows.Forms.DialogResult.Yes;
                    }
                };
                answer.Start();
                form.Show();
                form.Close();
                // Exactly one prompt must appear during the close.
                Assert.Equal(1, asked);
                // A form shown modelessly is disposed when closed, so the window is expected to be
                // gone once Close returns.
                Assert.True(form.IsDisposed);
            }
        }

        /// <summary>
        /// Right-clicks the editor and finds a command in the menu it shows.
        /// </summary>
        private static System.Windows.Forms.ToolStripItem EditorCommand(ctlEditor editor, string text)
        {
            var box = Descendants(editor).OfType<System.Windows.Forms.TextBox>().First();
            // A right-button single click at (5,5) with wheel delta 0 on the editor's text box is
            // what opens the context menu.
            ControlsTests.Raise(box, "OnMouseUp", new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Right, 1, 5, 5, 0));
            var menu = (System.Windows.Forms.ContextMenuStrip)ControlsTests.Field(ControlsTests.Field(editor, "mainMenu"), "strip");
            System.Func<System.Windows.Forms.ToolStripItemCollection, System.Windows.Forms.ToolStripItem> find = null;
            // Searches each level's items, then descends into drop-down items, and returns the
            // first match or null.
            find = items => items.Cast<System.Windows.Forms.ToolStripItem>().Select(i => i.Text.Replace("&", "") == text ? i : i is System.Windows.Forms.ToolStripDropDownItem ? find(((System.Windows.Forms.ToolStripDropDownItem)i).DropDownItems) : null).FirstOrDefault(i => i != null);
            var item = find(menu.Items);
            // The menu is closed before returning; the caller still clicks the item it found.
            menu.Close();
            return item;
        }

        [Fact]
        public void SourceEditorShowsItsBarsAndRunsTheirCommands()
        {
            using (System.Windows.Forms.Form form = new System.Windows.Forms.Form { Size = new System.Drawing.Size(900, 600) })
            using (System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 300 })
            {
                ctlEditor editor = new ctlEditor { Dock = System.Windows.Forms.DockStyle.Fill };
                form.Controls.Add(editor);
                form.Show();
                // Lets the form lay out, so the bar docks have their real heights before they are
                // checked.
                System.Windows.Forms.Application.DoEvents();
                var docks = Descendants(editor).OfType<DevExpress.XtraBars.BarDockControl>().ToList();
                Assert.Contains(docks, d => d.Dock == System.Windows.Forms.DockStyle.Bottom && d.Height > 0);
                Assert.Contains(docks, d => d.Dock == System.Windows.Forms.DockStyle.Top && d.Height > 0);

                // A bookmark toggled on the last line is where Next Bookmark goes.
                var syntax = (ActiproSoftware.SyntaxEditor.SyntaxEditor)ControlsTests.Field(editor, "editor");
                editor.Text = "one\r\ntwo\r\nthree";
                syntax.SelectedView.Selection.StartOffset = editor.Text.Length;
                EditorCommand(editor, "Toggle Bookmark").PerformClick();
                syntax.SelectedView.Selection.StartOffset = 0;
                EditorCommand(editor, "Next Bookmark").PerformClick();
                Assert.Equal(2, syntax.SelectedView.Selection.StartPosition.Line);

                // A language button loads its language, from the program's Languages folder.
                ControlsTests.Field(editor, "languagePath", System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Languages") + System.IO.Path.DirectorySeparatorChar);
                EditorCommand(editor, "SQL").PerformClick();
                Assert.Equal("SQL", syntax.Document.Language.Key);

                // The language saved to encrypted XML comes back from that file.
                string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "language-" + System.Guid.NewGuid().ToString("N"));
                AnswerFileDialog(answer, file, "Save");
                EditorCommand(editor, "Save to Encrypted XML...").PerformClick();
                // Switching to None between saving and loading shows that the load restores SQL
                // rather than leaving it set.
                EditorCommand(editor, "None").PerformClick();
                AnswerFileDialog(answer, file, "Open");
                EditorCommand(editor, "Load from Encrypted XML...").PerformClick();
                Assert.Equal("SQL", syntax.Document.Language.Key);
            }
        }

        [Fact]
        public void EditorCommentsAndUncommentsWithSlashes()
        {
            using (ctlEditor editor = new ctlEditor())
            {
                var syntax = (ActiproSoftware.SyntaxEditor.SyntaxEditor)ControlsTests.Field(editor, "editor");
                editor.Text = "int a;\r\nint b;";
                syntax.SelectedView.Selection.SelectAll();
                ControlsTests.Raise(editor, "ExecuteAppAction", AppAction.EditCommentSelection);
                // Each selected line gets a "//" prefix; carriage returns are dropped so the check
                // ignores line-ending style.
                Assert.Equal("//int a;\n//int b;", editor.Text.Replace("\r", ""));
                syntax.SelectedView.Selection.SelectAll();
                ControlsTests.Raise(editor, "ExecuteAppAction", AppAction.EditUncommentSelection);
                // Uncommenting removes exactly those prefixes and gives back the original text.
                Assert.Equal("int a;\nint b;", editor.Text.Replace("\r", ""));
            }
        }
    }
}

using System.Linq;
using Xunit;

namespace ZalvaTra.Tests
{
    public class ZalvaTraTests
    {
        [Fact]
        public void MainWindowTakesTheConnectionFromTheCommandLine()
        {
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
                editor.EventBarObjectSelectedIndex = 3;
                editor.EventBarEventSelectedIndex = editor.EventBarEventList.IndexOf(editor.EventBarEventList.Cast<object>().First(p => p.ToString() == "OnPrintOnPage"));
                editor.EventBarObjectSelectedIndex = 4;
                Assert.StartsWith("second ", editor.EventBarSelectedObject.ToString());
                Assert.Equal("OnPrintOnPage", editor.EventBarSelectedEvent.ToString());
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
                Assert.Equal("//int a;\n//int b;", editor.Text.Replace("\r", ""));
                syntax.SelectedView.Selection.SelectAll();
                ControlsTests.Raise(editor, "ExecuteAppAction", AppAction.EditUncommentSelection);
                Assert.Equal("int a;\nint b;", editor.Text.Replace("\r", ""));
            }
        }
    }
}

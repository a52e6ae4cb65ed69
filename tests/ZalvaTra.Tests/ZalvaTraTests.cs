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
        public void EditorCommentsAndUncommentsWithSlashes()
        {
            using (ctlEditor editor = new ctlEditor())
            {
                var syntax = (ActiproSoftware.SyntaxEditor.SyntaxEditor)typeof(ctlEditor).GetField("editor", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(editor);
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

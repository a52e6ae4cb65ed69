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
    }
}

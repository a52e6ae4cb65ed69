namespace ZalvaTra
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Main Class for the app
    /// </summary>
    public class MainClass : ApplicationContext
    {
        /// <summary>
        /// MainApplicationContext 
        /// </summary>
        private static ApplicationContext mainAC;

        /// <summary>
        /// Main
        /// </summary>
        /// <param name="param">Arguments passed to the main function from the command line</param>
        [STAThread]
        static void Main(string[] param)
        {
            // The command line arguments are handed straight to the main form.
            var mainForm = new frmMain(param);
            
            mainAC = new ApplicationContext(mainForm);

            mainForm.Show();

            try
            {
                // Run ends when the main form closes, which ends the application.
                Application.Run(mainAC);
            }
            catch (Exception)
            {
                // Any exception escaping the message loop breaks into an attached debugger.
                System.Diagnostics.Debugger.Break();
            }
        }
    }
}

/*
 * Collects an in-memory text log of information lines and exceptions for the whole process, and
 * writes it to disk. The static constructor hooks unhandled domain exceptions, Windows Forms
 * thread exceptions and application exit, so crashes are logged and the log is saved on exit. A
 * header describing the application, machine and command line is written when the log is first
 * started. SaveErrorLog appends the buffer to a file in a Logs folder beside the executable, named
 * by a GUID chosen once per process, and then empties the buffer.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Threading;

namespace DataControls
{
    /// <summary>
    /// This provides low-level tracing, to get error reports and application logs.
    /// </summary>
    public static class fcTracing
    {
        #region A few fields and construtor 
        /// <summary>
        /// Guards the shared buffer while LogError appends, since LogError may run from the
        /// exception handlers as well as from callers.
        /// </summary>
        private static object mutex = new object();
        /// <summary>
        /// Null until first use; InitLog creates it with the header.
        /// </summary>
        private static StringBuilder errors;
        private static DateTime appStarted = DateTime.Now;
        private static char[] newLine = new char[] { '\r', '\n' };
        private static bool hasErrors = false;
        /// <summary>
        /// Names the log file, so every save during one run appends to the same file.
        /// </summary>
        private static Guid runningInstance = Guid.NewGuid();
        /// <summary>
        /// Stores a reference to the last exception logged.
        /// </summary>
        public static Exception LastException { get; set; }
        static fcTracing()
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
        }
        #endregion

        #region Public properties and methods
        /// <summary>
        /// Writes text to the information log
        /// </summary>
        public static void LogInformation(string format, params object[] parameters)
        {
            // Information lines are dropped at Release level or while logging is suspended. Each
            // line is preceded by a separator line.
            if (Suspended || Level == LoggingLevel.Release) return;
            if (errors == null) InitLog();
            errors.Append("\r\n------------------------------------------\r\n");
            errors.AppendFormat(format, parameters);
        }
        /// <summary>
        /// True if a general exception or an sql error was logged
        /// </summary>
        public static bool HasErrors
        {
            get { return hasErrors; }
            set { hasErrors = value; }
        }
        /// <summary>
        /// Stores the information log for read and write purposes
        /// </summary>
        public static string LogText
        {
            get { if (errors != null) return errors.ToString(); else return null; }
            // Replaces the whole log text, and a null value leaves it empty. No header is added.
            set { if (errors == null) errors = new StringBuilder(); errors.Length = 0; if (value != null)  errors.Append(value); }
        }
        /// <summary>
        /// Clears the information log
        /// </summary>
        public static void Clear()
        {
            // Leaves an empty but non-null buffer, so later entries are appended without a new
            // header.
            errors = new StringBuilder();
            hasErrors = false;
        }
        /// <summary>
        /// Logs an exception
        /// </summary>
        public static void LogError(Exception ex)
        {
            // hasErrors and LastException are set even while suspended; only the text is skipped.
            hasErrors = true;
            LastException = ex;
            if (Suspended) return;
            // The entry is formatted into a local builder outside the lock, so only the final
            // append is serialized.
            StringBuilder errors = new StringBuilder();
            LogError(errors, ex, string.Empty);
            lock (mutex)
            {
                if (fcTracing.errors == null) InitLog();
                fcTracing.errors.Append(errors.ToString());
            }
        }

        /// <summary>
        /// Saves the error log, if there's anything in it. Log errors.
        /// </summary>
        public static void SaveErrorLog()
        {
            // Nothing is written when the log is empty or was never started.
            if (fcTracing.errors == null || fcTracing.errors.Length == 0)
                return;
            string file = runningInstance.ToString() + ".log";
            try
            {
                string folder = Path.GetDirectoryName(Application.ExecutablePath);
                string dataFolder = Path.Combine(folder, "Logs");
                try 
                {
                    if (!Directory.Exists(dataFolder))
                        Directory.CreateDirectory(dataFolder);
                    }
                catch (Exception ex)
                {
                    // If the Logs folder cannot be created, that failure is logged into the
                    // buffer, so it is written out with the rest. The executable's own folder is
                    // used instead.
                    LogError(ex);
                    dataFolder = folder;
                }
                file = Path.Combine(dataFolder, file);
                StreamWriter writer;
                if (File.Exists(file))
                    writer = File.AppendText(file);
                else
                    writer = File.CreateText(file);
                writer.Write(fcTracing.errors.ToString());
                writer.Close();
                // The buffer is emptied only after a successful write. On failure it is kept and
                // the error is appended to it, so a later save writes both.
                fcTracing.errors.Length = 0;
            }
            catch (Exception ex)
            {
                LogError(ex);
            }

        }

        /// <summary>
        /// How much is logged: at Release only errors. Read from the fcTracing attribute of the
        /// entry assembly; Info where it has none.
        /// </summary>
        public enum LoggingLevel
        {
            Info,
            Release
        }
        private static LoggingLevel? level;
        public static LoggingLevel Level
        {
            get
            {
                // Read once from the entry assembly's fcTracing attribute and cached. With no
                // entry assembly, or no attribute, the level is Info. Assigning a value replaces
                // the cached one.
                if (level == null)
                {
                    System.Reflection.Assembly entry = System.Reflection.Assembly.GetEntryAssembly();
                    object[] found = entry == null ? new object[0] : entry.GetCustomAttributes(typeof(fcTracingAttribute), false);
                    level = found.Length > 0 ? ((fcTracingAttribute)found[0]).Level : LoggingLevel.Info;
                }
                return level.Value;
            }
            set { level = value; }
        }
        /// <summary>
        /// Stops error logging from doing anything.
        /// </summary>
        public static bool Suspended { get; set; }
        /// <summary>
        /// Returns the current length of the log text
        /// </summary>
        public static int LogPosition
        {
            get
            {
                // -1 means no log has been started yet.
                if (errors != null)
                    return errors.Length;
                else
                    return -1;
            }
        }
        #endregion

        #region Saving an error log
        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            SaveErrorLog();
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            LogError(e.Exception);
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Exception objects of other types are skipped. A null object is passed through and
            // logs only the timestamped line.
            if (e.ExceptionObject == null || e.ExceptionObject is Exception) 
                LogError((Exception) e.ExceptionObject);
        }
        #endregion

        #region Private helper methods
        private static void LogError(StringBuilder errors, Exception ex, string indent)
        {
            // Each entry records the time and the process working set in MB. The indent grows by
            // four spaces for each inner exception, so nested causes line up under their parent.
            errors.AppendFormat("\r\n------------------------------------------\r\n{0}At {1:HH:mm:ss} on {1:d MMM} an error occured when {2:0.0}MB RAM was in use.", indent, DateTime.Now, Environment.WorkingSet / 1024.0 / 1024.0);
            if (ex != null)
            {
                errors.AppendFormat("\r\n{0}  {1}", indent, ex.Message);
                if (ex is SqlException)
                    LogSqlError(errors, ex as SqlException, indent);

                string text = ex.StackTrace;
                if (text != null)
                {
                    // Splits the stack trace into lines, drops blank ones, and re-indents each
                    // remaining line.
                    string[] lines = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string line in lines)
                    {
                        errors.AppendFormat("\r\n{0}    {1}", indent, line);
                    }
                }
                if (ex.InnerException != null)
                {
                    LogError(errors, ex.InnerException, indent + "    ");
                }
            }
        }
        private static void LogSqlError(StringBuilder errors, SqlException se, string indent)
        {
            // Adds the SQL error number, line and procedure, then each line of Source numbered
            // from 001.
            errors.AppendFormat("\r\n{0}  Error number {1} in line {2} of {3}",
                indent, se.Number, se.LineNumber, se.Procedure);
            int i = 0;
            if (se.Source != null && se.Source.Length > 0)
            {
                foreach (string line in se.Source.Split(newLine, StringSplitOptions.RemoveEmptyEntries))
                {
                    errors.AppendFormat("\r\n{0}  {1:000}    {2}",
                    indent, ++i, line);
                }
            }
        }
        private static void InitLog()
        {
            errors = new StringBuilder();
            // The header records the product name and version, start time, user, machine, OS,
            // pointer width in bits (IntPtr.Size*8, so 8 bytes gives 64), core count, memory in
            // use, command line and current folder.
            errors.AppendFormat("{0} version {1} started {2:d MMM yyyy} at {2:HH:mm:ss} by {3}\r\n{4} is running {5} OS on {6}-bit CPU with {7} core(s) using {8:0.0}MB RAM\r\nStarted with parameters {9} in folder {10}.\r\n",
                Application.ProductName, Application.ProductVersion, appStarted, Environment.UserName, Environment.MachineName, Environment.OSVersion, IntPtr.Size*8, Environment.ProcessorCount, Environment.WorkingSet / 1024.0 / 1024.0, Environment.CommandLine, Environment.CurrentDirectory);
        }
        #endregion

        #region A replacement for Debug.Assert that is enabled in release builds
        /// <summary>
        /// Asserts if the parameter is not true. Logs the failure as an error.
        /// </summary>        
        [DebuggerStepThrough]
        public static void Assert(bool conditionMustBeTrue, string message, string detailMessage)
        {
            if (conditionMustBeTrue) return;
            // Unlike Debug.Assert, this runs in every build and only logs, so execution continues.
            // The exception is never thrown, so its stack trace is null and only the message is
            // logged.
            LogError(new Exception("Assert failed: " + message + "\r\n" + detailMessage));
        }
        /// <summary>
        /// Asserts if the parameter is not true. Logs the failure as an error.
        /// </summary>        
        [DebuggerStepThrough]
        public static void Assert(bool conditionMustBeTrue, string message)
        {
            if (conditionMustBeTrue) return;
            LogError(new Exception("Assert failed: " + message));
        }
        /// <summary>
        /// Asserts if the parameter is not true. Logs the failure as an error.
        /// </summary>        
        [DebuggerStepThrough]
        public static void Assert(bool conditionMustBeTrue)
        {
            if (conditionMustBeTrue) return;
            LogError(new Exception("Assert failed"));
        }
        #endregion
    }

    /// <summary>
    /// Sets the logging level of the assembly that carries it (fcTracing.Level).
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class fcTracingAttribute : Attribute
    {
        /// <summary>
        /// Applied to the entry assembly, for example [assembly: fcTracing(Level =
        /// fcTracing.LoggingLevel.Release)], to switch off information logging.
        /// </summary>
        public fcTracing.LoggingLevel Level { get; set; }
    }
}

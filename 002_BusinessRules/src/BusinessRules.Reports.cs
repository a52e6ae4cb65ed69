/*
 * Wraps every SQL Server, registry and isolated-storage operation that the business layer needs,
 * through one DataAccess instance per caller. Connection settings (server, database, user,
 * password, SSPI flag) are loaded from the current user's registry in the constructors, and every
 * property setter writes its value straight back. Queries go through GetDataTable or GetDataSet,
 * and commands through ExecSQL or the stored-procedure helpers; each of these opens its own
 * connection from ConnectionString(), so no connection is held between calls. Values are embedded
 * in SQL text as literals built by SafeSqlValue and QuoteSqlName. When the update account is
 * selected, CheckDatabaseFormat adds missing tables, columns and reporting views to databases
 * whose name carries the recognised prefix. Failures are mostly caught, traced through
 * WriteToErrorLog and turned into null, false or -1 results.
 */
#pragma warning disable 0162
namespace BusinessRules
{
    using System;
    using System.Collections;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.Reflection;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;
    using System.IO;

    using System.Diagnostics;
    using System.IO.IsolatedStorage;
    using System.Runtime.CompilerServices;
    using Microsoft.Win32;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using DataControls;
    using System.Windows.Forms;
    using BusinessRules;
    using static Microsoft.VisualBasic.CompilerServices.NewLateBinding;
    using static Microsoft.VisualBasic.CompilerServices.Operators;
    using static Microsoft.VisualBasic.CompilerServices.ProjectData;
    using static Microsoft.VisualBasic.DateAndTime;
    using static Microsoft.VisualBasic.Financial;
    using static Microsoft.VisualBasic.Information;
    using static Microsoft.VisualBasic.Interaction;
    using static Microsoft.VisualBasic.Strings;


    /// <summary>
    /// Holds one set of connection settings and hands out helpers that open a fresh connection for
    /// each call. The constructors must run first, because every connection string is built from
    /// the fields they load from the registry. The static helpers (SQL literal builders,
    /// compression, encryption, registry and isolated storage) need no instance, but they share the
    /// static mainWindow and the shared RSA provider.
    /// </summary>
    public class DataAccess : BaseClass
    {
        /// <summary>
        /// Receives the message of the last failed Open or non-InvalidOperationException failure in
        /// GetDataTable, and is reset to null by a successful Open, so a caller can show why a
        /// connection could not be made.
        /// </summary>
        public string ConnectionError;

        /// <summary>
        /// Static and shared by every instance; when it is set, both WriteToErrorLog overloads put
        /// a notice into its indexer slot 1 after tracing the error.
        /// </summary>
        public static BusinessRules.IMainWindow mainWindow;// Holds a pointer to the Main Window class so that we can set things in it.



        // A flag to indicate whether or not dispose has been called.
        private bool disposed;

        private bool isLogging;

        private string aSource;

        private string aMsg;

        /// <summary>
        /// Set to true at the start of CheckDatabaseFormat and cleared whenever SqlServer or
        /// SqlDatabase changes, so it marks that the upgrade check has run for the current server
        /// and database.
        /// </summary>
        private bool bCheckedDBStructure;
        /// <summary>
        /// When true, GetConnectionString and the Safe property use the report account from
        /// Declarations; when false, they use the update account.
        /// </summary>
        private bool bSafe;
        /// <summary>
        /// When true, ConnectionString authenticates with the Windows identity and leaves out the
        /// stored user name and password.
        /// </summary>
        private bool bSSPI;
        /// <summary>
        /// The fields below mirror the registry values under the Database key; the property setters
        /// keep both copies in step.
        /// </summary>
        private string sServer;
        private string sDatabase;
        private string sUser;
        private string sPassword;

        /// <summary>
        /// Static, so a change here affects the Connect Timeout of every instance's
        /// ConnectionString(); GetConnectionString takes its own timeout argument instead.
        /// </summary>
        public static int iConnectionTimeoutSeconds = 10;

        #region creation/destruction

        /// <summary>
        /// Loads the connection settings from the registry, falling back to built-in defaults for
        /// any value that is missing or empty, since GetRegEntry returns its default in both cases.
        /// Fields are assigned directly rather than through the properties, so loading never writes
        /// back to the registry or triggers CheckDatabaseFormat.
        /// </summary>
        public DataAccess()
        {
            // This is a constructor
            // it initialises some of the local variables to the current settings

            // We have to initialise variables that may not have been initialised previously.
            {
                disposed = false;
                isLogging = false;
                bCheckedDBStructure = false;
                bSafe = false;
                bSSPI = false;
                // GetRegEntry prefixes "Database" with the program's registry path, so these read
                // values such as Software\...\Database\Server under the current user.
                sServer = GetRegEntry("Database", "Server", "localhost");
                sDatabase = GetRegEntry("Database", "UseDB", "DRABETROSequelWorking");
                sUser = GetRegEntry("Database", "UID", "drabetro sequel");
                // The registry holds the password encrypted, so the default is encrypted first and
                // then decrypted like a stored value. Decrypt returns an empty string when the
                // stored text cannot be decrypted with the current key, leaving sPassword empty
                // rather than throwing.
                sPassword = Decrypt(GetRegEntry("Database", "PWD", Encrypt("DEFAULT_SQL_PASSWORD_PLACEHOLDER")));
                // GetRegEntry only returns null when the registry read itself throws, so this
                // guard keeps ToBoolean from being handed null; otherwise "True" or "False" is
                // converted to the flag.
                if (GetRegEntry("Database", "SSPI", Conversions.ToString(false)) != null)
                {
                    bSSPI = Conversions.ToBoolean(GetRegEntry("Database", "SSPI", Conversions.ToString(false)));
                }
            } ; // End of Constructor
        }

        /// <summary>
        /// Same loading as the parameterless constructor, but lets the caller start on the report
        /// account; bSafe is assigned directly, so no user switch or schema check happens here.
        /// </summary>
        public DataAccess(bool safe)
        {
            // This is a secondary constructor
            // it is called when we only want to manage the data with limited privileges (reports only)
            // it initialises some of the local variables to the current settings

            // We have to initialise variables that may not have been initialised previously.
            {
                disposed = false;
                isLogging = false;
                bCheckedDBStructure = false;
                bSafe = false;
                bSSPI = false;
                sServer = GetRegEntry("Database", "Server", "localhost");
                sDatabase = GetRegEntry("Database", "UseDB", "DRABETROSequelWorking");
                sUser = GetRegEntry("Database", "UID", "drabetro sequel");
                sPassword = Decrypt(GetRegEntry("Database", "PWD", Encrypt("DEFAULT_SQL_PASSWORD_PLACEHOLDER")));
                // Assigning the field rather than Safe skips the setter's account switch, so the
                // stored user name stays as read from the registry.
                bSafe = safe;
                if (GetRegEntry("Database", "SSPI", Conversions.ToString(false)) != null)
                {
                    bSSPI = Conversions.ToBoolean(GetRegEntry("Database", "SSPI", Conversions.ToString(false)));
                }
            } ; // End of Constructor
        }

        /// <summary>
        /// Clears the connection settings held in fields and, whatever happens in the try block,
        /// passes on to BaseClass.Dispose through the finally.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // This Dispose(bool) method has the actual code for disposing of the
            // managed resources of this class.

            // Check to see if Dispose has already been called.
            if (!disposed)
            {
                try
                {
                    // Indicate that the instance has been disposed.
                    disposed = true;
                    sDatabase = default;
                    ConnectionError = default;
                    disposed = false;
                    isLogging = false;
                    aSource = default;
                    aMsg = default;
                    bCheckedDBStructure = false;
                    bSafe = false;
                    sServer = default;
                }
                finally
                {
                    // Runs even if resetting a field throws, so the base class always gets its
                    // Dispose call.
                    base.Dispose(disposing);
                }
            }
        }
        #endregion
        #region Connection

        /// <summary>
        /// Builds a connection string for one of the two fixed accounts from Declarations, chosen
        /// by bSafe, with the given timeout in seconds. The stored sUser, sPassword and bSSPI are
        /// not used here, so this string stays on SQL authentication even when UseSSPI is on.
        /// </summary>
        public string GetConnectionString(int timeout = 15)
        {
            var sb = new StringBuilder();
            // An empty server name leaves out the Server key.
            if (SqlServer.Length > 0)
                sb.Append("Server=" + SqlServer + ";");
            if (SqlDatabase.Length > 0)
                sb.Append("Database=" + SqlDatabase + ";");
            // IIf picks the report account name when bSafe is true and the update account name
            // otherwise; the password on the next line is chosen the same way so the pair always
            // matches.
            sb.Append("User ID=" + Conversions.ToString(Interaction.IIf(bSafe, Declarations.sqlReportUserName, Declarations.sqlUpdateUserName)) + ";");
            sb.Append("Password=" + Conversions.ToString(Interaction.IIf(bSafe, Declarations.sqlReportPassword, Declarations.sqlUpdatePassword)) + ";");
            // The timeout is the last key, so it needs no trailing semicolon; with the default
            // argument the result ends in "Connect Timeout=15".
            sb.AppendFormat("Connect Timeout={0}", timeout);

            return sb.ToString();
        }

        /// <summary>
        /// Builds the connection string that every query and command helper in this class opens,
        /// using the stored server, database, user and password, or Windows authentication when
        /// bSSPI is set.
        /// </summary>
        public string ConnectionString()
        {
            var sb = new StringBuilder();
            if (SqlServer.Length > 0)
                sb.Append("Server=" + SqlServer + ";");
            if (SqlDatabase.Length > 0)
                sb.Append("Database=" + SqlDatabase + ";");
            if (bSSPI)
            {
                // Authenticate using current Windows identity dispensed on logon
                sb.Append("Integrated Security=SSPI;");
            }
            else
            {
                // The user name and password are appended as stored, without quoting, so a
                // semicolon inside either value would split the key.
                sb.Append("User ID=" + sUser + ";");
                sb.Append("Password=" + sPassword + ";");
            }
            // Uses the shared static timeout, 10 seconds unless changed, for every instance.
            sb.AppendFormat("Connect Timeout={0}", iConnectionTimeoutSeconds);
            return sb.ToString();
        }
        /// <summary>
        /// Gets the connection string, or parses one to set the server, database, credentials and SSPI mode.
        /// </summary>
        public string SqlConnection
        {
            // Returns the same text as ConnectionString(), so reading then writing this property
            // round-trips the stored settings.
            get
            {
                return ConnectionString();
            }
            // Parses a connection string into the individual properties, and each of them writes
            // its value to the registry, so assigning this property also persists the settings.
            set
            {
                // A null value is ignored, leaving every current setting as it was.
                if (value == null)
                    return;
                // Each part is split on '=' and kept only when it yields exactly two pieces, so
                // "Password=a=b" (three pieces) and the empty part after a trailing ';' are both
                // skipped.
                var values = value.Split(';');
                foreach (string s in values)
                {
                    var a = s.Split('=');
                    if (a.Length == 2)
                    {
                        // Only the key is lowercased and it is not trimmed, so " Server=x" with a
                        // leading space matches no case; the value is used exactly as written.
                        switch (((string)a[0]).ToLower())
                        {
                            case "data source":
                            case "server":
                            case "address":
                            case "addr":
                            case "network address":
                                {
                                    // The SqlServer and SqlDatabase setters also clear
                                    // bCheckedDBStructure, so the next switch to the update
                                    // account re-runs the schema check.
                                    SqlServer = a[1];
                                    break;
                                }

                            case "initial catalog":
                            case "database":
                                {
                                    SqlDatabase = a[1];
                                    break;
                                }

                            case "uid":
                            case "user id":
                                {
                                    // UserName clears SSPI and, for the two fixed accounts, also
                                    // sets Password; Safe then becomes true only when the name
                                    // matches the report account, ignoring case.
                                    UserName = a[1];
                                    Safe = (string.Compare(Declarations.sqlReportUserName, a[1], true) == 0);
                                    break;
                                }

                            case "pwd":
                            case "password":
                                {
                                    // A password entry overrides the one UserName chose, but only
                                    // if it comes after the user entry; a user entry placed later
                                    // resets the password for the fixed accounts again.
                                    Password = a[1];
                                    break;
                                }

                            case "integrated security":
                            case "trusted_connection":
                                {
                                    // The value is lowercased before comparing, so "SSPI", "True"
                                    // and "Yes" all turn SSPI on and anything else turns it off.
                                    // Because UserName and Password both clear bSSPI, this entry
                                    // must come after them in the string to take effect.
                                    a[1] = a[1].ToLower();
                                    UseSSPI = 0 == ((string)a[1]).CompareTo("sspi") |
                                    0 == ((string)a[1]).CompareTo("true") |
                                    0 == ((string)a[1]).CompareTo("yes");
                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// To distinguish between running processes on the DLL and processes that will create reports to be
        /// runing on any server this should be toggled. Note users cannot be useing data sources for run-time
        /// reports at the same time as building the reports; they are incompatible due their different security
        /// password.
        /// </summary>
        /// <value>Default No</value>
        public bool Safe
        {
            get
            {
                // Reports which of the two fixed accounts GetConnectionString will use.
                return bSafe;
            }
            // Switches between the report and update accounts, and only rewrites the stored user
            // name when the current user is one of those two fixed accounts.
            set
            {
                // Setting the current value again does nothing, so no registry write or schema
                // check is repeated.
                if (value == bSafe)
                    return;
                bSafe = value;
                // With Windows authentication, or with any user name other than the two fixed
                // ones, only the flag changes and the stored credentials are left alone.
                if (!UseSSPI & (string.Compare(sUser, Declarations.sqlReportUserName, true) == 0 | string.Compare(sUser, Declarations.sqlUpdateUserName, true) == 0))
                {
                    if (bSafe)
                        UserName = Declarations.sqlReportUserName;
                    else
                    {
                        UserName = Declarations.sqlUpdateUserName;
                        // Moving to the update account runs CheckDatabaseFormat, which may alter
                        // the schema, so this setter can take as long as several database round
                        // trips.
                        CheckDatabaseFormat();
                    }
                }
            }
        }

        /// <summary>
        /// The name of the SQL Server to log into
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string SqlServer
        {
            get
            {
                return sServer;
            }
            set
            {
                // The field, the registry value and the check flag are updated together so the
                // next ConnectionString and the next schema check both see the new server.
                sServer = value;
                bCheckedDBStructure = false;
                SetRegEntry("Database", "Server", sServer);
            }
        }

        /// <summary>
        /// Name of the Virtual Database.
        /// NOTE: This acts more like a state file in which the application program can store
        /// WIP-type information editable by the user and not so much a formal file
        /// meant to be deployed to other sites.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string SqlDatabase
        {
            get
            {
                // An empty or null name is replaced by the default name, and the field keeps it,
                // so callers never get an empty database name.
                if ((sDatabase == null) || sDatabase.Length == 0)
                {
                    sDatabase = "DRABETROSequelWorking";
                }
                return sDatabase;
            }
            set
            {
                // Assigning an empty name is allowed and stored; the getter supplies the default
                // on the next read.
                sDatabase = value;
                bCheckedDBStructure = false;
                SetRegEntry("Database", "UseDB", sDatabase);
            }
        }

        /// <summary>
        /// Whether to log into SQL Server with the current Windows identity.
        /// </summary>
        public bool UseSSPI
        {
            get
            {
                return bSSPI;
            }
            set
            {
                // The flag is stored as the text Conversions.ToString gives for a Boolean, which
                // the constructors read back with ToBoolean.
                bSSPI = value;
                SetRegEntry("Database", "SSPI", Conversions.ToString(value));
            }
        }

        /// <summary>
        /// The name of the SQL Server User ID used to log into a secure SQL Server.
        /// </summary>
        public string UserName
        {
            get
            {
                return sUser;
            }
            set
            {
                // The new name is written to the registry before the password is chosen, so a
                // failure in the password step still leaves the name stored.
                sUser = value;
                SetRegEntry("Database", "UID", value);
                // A named SQL login implies SQL authentication, so setting a user name always
                // turns SSPI off.
                bSSPI = false;
                // We will determing the password according to the userid name
                // now but NOTE: putting this in is a bit silly as when
                // we read SqlConnection it will just decrypt it and write it back
                if (string.Compare(value, Declarations.sqlReportUserName, true) == 0)
                    Password = Declarations.sqlReportPassword;
                // Both checks ignore case; a name matching neither fixed account keeps the current
                // password.
                if (string.Compare(value, Declarations.sqlUpdateUserName, true) == 0)
                    Password = Declarations.sqlUpdatePassword;
            }
        }

        /// <summary>
        /// The Password of the SQL Server User ID used to log into a secure SQL Server.
        /// </summary>
        public string Password
        {
            get
            {
                return sPassword;
            }
            set
            {
                // The registry copy is encrypted with the shared RSA provider, and the plain text
                // stays in sPassword for ConnectionString. Setting a password also turns SSPI off.
                sPassword = value;
                SetRegEntry("Database", "PWD", Encrypt(value));
                bSSPI = false;
            }
        }

        /// <summary>
        /// Provides an array enumerating all the virtual databases implemented on the current Server
        /// </summary>
        public string[] EnumSequelDatabases()
        {
            // Lists the databases on the current server by running sp_databases on the update
            // account, then puts the caller's database and account choice back.
            bool bOrigSafe = default;
            var list = new ArrayList();
            string[] result;
            // The field is saved and cleared so that Safe = false below sees an empty name and
            // skips CheckDatabaseFormat; while it is empty, the SqlDatabase getter connects to its
            // default name.
            string sDB = sDatabase;
            sDatabase = "";
            try
            {
                bOrigSafe = Safe;
                // The database list is read with the update account; the comment on the next check
                // notes that enumeration fails under a report-only login.
                Safe = false;
                var t = GetDataTable("sp_databases");
                // A null table from a failed query throws on Rows here and is handled by the
                // catch, which shows the message and returns whatever was collected, usually
                // nothing.
                if (t.Rows.Count == 0) // If using DRABETROSequelReport5 this fails 
                {
                    MessageBox.Show("Cannot enumerate databases on the server. Please ask your administrator to execute \r\nGRANT VIEW ANY DEFINITION TO [DRABETRO SEQUEL]\r\nin the master database of " + this.SqlServer);
                    // Splitting the single default name on '|' yields a one-element array, so the
                    // caller still gets one choice to show.
                    return "DRABETROSequelWorking".Split('|');
                }
                foreach (DataRow row in t.Rows)
                {
                    var sDBName = Conversions.ToString(row["database_name"]);
                    // Names with the 9-character "sdssequel" prefix (in any case) are listed
                    // without it, so "SDSSequelMain" is shown as "Main"; other names are listed in
                    // full.
                    if (sDBName.ToLower().StartsWith("sdssequel"))
                        list.Add(sDBName.Substring(9));
                    else
                        list.Add(sDBName);
                }
            }
            catch (Exception ex)
            {
                // SetProjectError and ClearProjectError only record and clear the error in the
                // Visual Basic Err state; the user sees the message box.
                SetProjectError(ex);
                MessageBox.Show(ex.Message);
                ClearProjectError();
            }
            finally
            {
                // Runs on every path, including the early return, so the caller's database and
                // account are always restored; restoring Safe to false from false does nothing.
                sDatabase = sDB;
                Safe = bOrigSafe;
            }
            return (string[])(list.ToArray(typeof(string)));
        }

        /// <summary>
        /// Provides an array enumerating all the SQL Servers that this Database Access class has encountered.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string[] EnumSequelServers
        {
            get
            {
                var list = new ArrayList();
                // The registry keeps every server seen as one '|'-separated string, defaulting to
                // "localhost".
                string[] servers = GetRegEntry("Database", "Servers", "localhost").Split('|');
                foreach (string server in servers)
                {
                    // Names are lowercased before the duplicate check, so "SERVER1" and "server1"
                    // appear once, as "server1".
                    string addr = server.ToLower();
                    if (!list.Contains(addr))
                        list.Add(addr);
                }

                // Sorts with the application's current culture, so the order follows that
                // culture's string rules rather than ordinal order.
                var comparer = new Comparer(Application.CurrentCulture);
                list.Sort(comparer);
                comparer = null;
                return (string[])(list.ToArray(typeof(string)));
            }
            set
            {
                // Stored as given, without lowercasing or removing duplicates; the getter cleans
                // the list up on each read.
                SetRegEntry("Database", "Servers", string.Join("|", value));
            }
        }
        #endregion
        #region New database
        /// <summary>
        /// Brings an older database up to the current schema by probing for each table or column
        /// and adding only what is missing, so running it again on an up-to-date database changes
        /// nothing.
        /// </summary>
        private void CheckDatabaseFormat()
        {
            // Only databases whose stored name begins with "sdssequel" (any case) are upgraded;
            // any other name returns at once without touching the server.
            if (!sDatabase.ToLower().StartsWith("sdssequel"))
                return;
            DataRow row = default;
            try
            {
                // The flag is set before connecting, so it stays true even when Open fails and the
                // check is skipped.
                bCheckedDBStructure = true;
                // Open only tests that the server can be reached; each following call opens its
                // own connection.
                if (!Open())
                    return;
                // sp_tables returns a row when the table exists. GetDataRow returns null both for
                // no row and for a failed query, so a failed probe also leads to a creation
                // attempt, whose error ExecSQL logs.
                row = GetDataRow("sp_tables 'UserPreferences'");
                if (row == null)
                    CreateUserPreferencesTable();
                // pcfDateIntoMgmt stands in for this whole step: if it is missing, the widening of
                // asAppraisalPath is assumed to be missing too and both statements run.
                row = GetDataRow("sp_columns @table_name='ProjectCashflows', @column_name='pcfDateIntoMgmt'");
                if (row == null)
                {
                    ExecSQL("ALTER TABLE ProjectCashflows ADD pcfDateIntoMgmt datetime");
                    ExecSQL("ALTER TABLE Appraisals ALTER COLUMN asAppraisalPath nvarchar(250) null");
                }

                row = GetDataRow("sp_tables 'CashflowAttributeValues'");
                if (row == null)
                    CreateAttributeTables();

                // prIsParent likewise marks a two-statement step; the new bit column gets default
                // 0 so existing rows satisfy NOT NULL.
                row = GetDataRow("sp_columns @table_name='Properties', @column_name='prIsParent'");
                if (row == null)
                {
                    ExecSQL("ALTER TABLE Properties ADD prIsParent bit not null default(0)");
                    ExecSQL("ALTER TABLE Transactions ALTER COLUMN tDescription nvarchar(250) null");
                }

                // The building-block views are detected through a column of the last view
                // CreateBuildingBlocks creates, so a partly created set is completed on the next
                // run.
                row = GetDataRow("sp_columns @table_name='vwCoreForecastsPivot36Months', @column_name='fCashflowID'");
                if (row == null)
                    CreateBuildingBlocks();

                row = GetDataRow("sp_columns @table_name='ReportCriteria', @column_name='rcPivot'");
                if (row == null)
                {
                    ExecSQL("ALTER TABLE ReportCriteria ADD rcPivot ntext not null default('')");
                }

                // Here the test is reversed: the table is dropped only when the probe finds it.
                row = GetDataRow("sp_tables 'ReportSelection'");
                if (row != null)
                {
                    // This turned out to be an unused table
                    ExecSQL("DROP TABLE ReportSelection");
                }

                row = GetDataRow("sp_columns @table_name='Reports', @column_name='rDllType'");
                if (row == null)
                {
                    ExecSQL("ALTER TABLE Reports ADD rDllType varchar(255) null");
                }

                row = GetDataRow("sp_columns @table_name='Reports', @column_name='rDataSource'");
                if (row == null)
                {
                    ExecSQL("ALTER TABLE Reports ADD rDataSource TEXT");
                }

                row = GetDataRow("sp_columns @table_name='AccountCodes', @column_name='acCashItem'");
                if (row == null)
                {
                    // The NOT NULL columns are added with a default so the ALTER succeeds on
                    // tables that already have rows.
                    ExecSQL("ALTER TABLE AccountCodes ADD acCashItem tinyint not null default(1)");
                }

                row = GetDataRow("sp_columns @table_name='AccountCodes', @column_name='acIncludeInTrafficLights'");
                if (row == null)
                {
                    ExecSQL("ALTER TABLE AccountCodes ADD acIncludeInTrafficLights tinyint not null default(1)");
                }

                row = GetDataRow("sp_columns @table_name='Projects', @column_name='pCheckedOutByUserID'");
                if (row == null)
                {
                    ExecSQL("ALTER TABLE Projects ADD pCheckedOutByUserID  uniqueidentifier");
                }

                row = GetDataRow("sp_columns @table_name='Users', @column_name='uReadOnly'");
                if (row == null)
                {
                    ExecSQL("ALTER TABLE Users ADD uReadOnly  BIT NOT NULL DEFAULT 0");
                }

                row = GetDataRow("sp_columns @table_name='Globals', @column_name='gInterestCode'");
                if (row == null)
                {
                    ExecSQL("ALTER TABLE Globals ADD gInterestCode UNIQUEIDENTIFIER");
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the trace, not to WriteToErrorLog, so a failed
                // upgrade does not post the error notice to mainWindow.
                SetProjectError(ex);
                var err = ex;
                Trace.WriteLine(err.Message + "\r\n" + err.StackTrace);
                ClearProjectError();
            }
            finally
            {
                row = null;
            }
        }

        /// <summary>
        /// Creates the reporting views in dependency order: financial-year start, monthly actuals
        /// and forecasts, their merge, month numbers relative to the financial year, and pivots
        /// over 12, 24 and 36 months. Each statement is sent on its own through ExecSQL, which logs
        /// its own failures, so a view that already exists does not stop the ones after it.
        /// </summary>
        private void CreateBuildingBlocks()
        {
            var sb = new StringBuilder();
            try
            {
                sb = new StringBuilder();
                // The start of the current financial year: if the current month is before
                // gFirstMonthInYear the year is reduced by one. For example, with
                // gFirstMonthInYear = 7 in month 3 of year Y, the view gives Y-1/7/01; in month 9
                // it gives Y/7/01.
                sb.Append(" Create view [drabetro sequel].vwFirstMonthInYear as");
                sb.Append(" /*");
                sb.Append("       Assuming all organisations have the same fin year start month, ");
                sb.Append("       compute the date of the fin year start");
                sb.Append(" */");
                sb.Append(" Select      convert(datetime, ");
                sb.Append("                   convert(varchar(4), Y - (case when M < gFirstMonthInYear then 1 else 0 end)) + ");
                sb.Append("                   '/' + ");
                sb.Append("                   convert(varchar(2), gFirstMonthInYear) +");
                sb.Append("                   '/01'");
                sb.Append(" ) as FinYearStart ");
                sb.Append(" from");
                sb.Append(" (");
                // top 1 means only the first Globals row is used, so every organisation shares one
                // financial-year start month.
                sb.Append("       Select top 1      gFirstMonthInYear, ");
                sb.Append("                         datePart(m, getDate()) as M,");
                sb.Append("                         datePart(yyyy, getDate()) as Y");
                sb.Append("       from              [drabetro sequel].globals");
                sb.Append(" ) as nestedQuery1");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ");
                // Actual transactions summed per cashflow, account code and month, with the sign
                // set by the account category.
                sb.Append(" Create view [drabetro sequel].vwCoreTransactionsCoerced as");
                sb.Append(" /*");
                sb.Append("       forces tTransDate to first of month");
                sb.Append("       corrects the amount sign");
                sb.Append(" */");
                sb.Append(" Select            tCashflowID,");
                sb.Append("                   tAccCodeID,");
                sb.Append("                   tDate,");
                sb.Append("                   sum(Amount) as tAmount");
                sb.Append(" from");
                sb.Append(" (");
                sb.Append("       Select      tCashflowID as tCashflowID,");
                sb.Append("                   acID        as tAccCodeID,");
                // dateAdd(d, 1 - day, date) moves any date to the first of its month; a date on
                // day 17 gets -16 days added and lands on day 1.
                sb.Append("                   dateAdd(d, 1-datePart(d, tTransDate), tTransDate) as tDate,");
                // 3 - 2 * acCategoryID gives +1 for category 1 and -1 for category 2, so amounts
                // of the second category are summed as negatives.
                sb.Append("                   tAmount * (3 - (2 * acCategoryID)) as Amount");
                sb.Append("       from        [drabetro sequel].Transactions");
                sb.Append("             with  (tabLockX)");
                sb.Append("       inner join  [drabetro sequel].AccountCodes ");
                sb.Append("             with  (tablockx)");
                sb.Append("             on    (tAccountCodeID = acID)");
                sb.Append(" ) as nestedQuery1");
                // Grouping on the first-of-month date collapses all transactions of one month into
                // a single row per cashflow and account.
                sb.Append(" group by    tCashflowID, tAccCodeID, tDate");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ");
                // Forecasts summed the same way; they reach their account code through
                // ProjectCostCodes, and the cashflow id comes from pccCashflowID.
                sb.Append(" Create view [drabetro sequel].vwCoreForecastsCoerced as");
                sb.Append(" /*");
                sb.Append("       forces fDate to first of month");
                sb.Append("       corrects the amount sign");
                sb.Append(" */");
                sb.Append(" Select            fCashflowID,");
                sb.Append("                   fAccCodeID,");
                sb.Append("                   fDate,");
                sb.Append("                   sum(Amount)       as fAmount");
                sb.Append(" from");
                sb.Append(" (");
                sb.Append("       Select      pccCashflowID                             as fCashflowID,");
                sb.Append("                   acID                                      as fAccCodeID,");
                sb.Append("                   dateAdd(d, 1-datePart(d, fDate), fDate)   as fDate,");
                sb.Append("                   fForecast * (3 - (2 * acCategoryID))      as Amount");
                sb.Append("       from        [drabetro sequel].Forecasts");
                sb.Append("             with  (tabLockX)");
                sb.Append("       inner join  ProjectCostCodes ");
                sb.Append("             with  (tabLockX)");
                sb.Append("             on    (pccID = fCostCodeID)");
                sb.Append("       inner join  AccountCodes ");
                sb.Append("             with  (tabLockX)");
                sb.Append("             on    (pccAccountCodeID = acID)");
                sb.Append(" ) as nestedQuery1");
                sb.Append(" group by    fCashflowID, fAccCodeID, fDate");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ");
                // Merges actuals and forecasts month by month and picks one amount per month,
                // using the cashflow's pcfPeriodEndDate as the switch.
                sb.Append(" Create view [drabetro sequel].vwCoreTransactionsOrForecasts as");
                sb.Append(" /*");
                sb.Append("       Use pcfPeriodEndDate to switch between ");
                sb.Append("             vwTransactionsCoerced ");
                sb.Append("       and ");
                sb.Append("             vwForecastsCoerced");
                sb.Append(" */");
                sb.Append("  Select           CashflowID, ");
                sb.Append("                   AccCodeID, ");
                sb.Append("                   Date,");
                // Months after the period end use the forecast, months up to and including it use
                // the actual; a month with only a forecast and a date before the period end
                // therefore shows 0.
                sb.Append("                   case when Date > pcfPeriodEndDate then ");
                sb.Append("                         fAmount ");
                sb.Append("                   else ");
                sb.Append("                         tAmount ");
                sb.Append("                   end as Amount");
                sb.Append(" from");
                sb.Append(" (");
                // The full outer join keeps months present in only one source; coalesce takes the
                // ids and date from whichever side exists and treats a missing amount as 0.
                sb.Append("       Select            coalesce(tCashflowID, fCashflowID)  as CashflowID,");
                sb.Append("                         coalesce(tAccCodeID, fAccCodeID)    as AccCodeID,");
                sb.Append("                         coalesce(tDate, fDate)              as Date,");
                sb.Append("                         coalesce(tAmount, 0)                as tAmount,");
                sb.Append("                         coalesce(fAmount, 0)                as fAmount");
                sb.Append("       from              [drabetro sequel].vwCoreTransactionsCoerced");
                sb.Append("       full outer join   [drabetro sequel].vwCoreForecastsCoerced");
                sb.Append("             on          (tCashflowID      = fCashflowID)");
                sb.Append("             and         (tAccCodeID       = fAccCodeID)");
                sb.Append("             and         (tDate            = fDate)");
                sb.Append(" ) as nestedQuery1");
                // The inner join drops merged rows whose cashflow has no ProjectCashflows row.
                sb.Append(" inner join  [drabetro sequel].ProjectCashflows");
                sb.Append("       with  (tabLockX)");
                sb.Append("       on    (pcfID = CashflowID)");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ");
                // Adds MonthNo, the count of month boundaries between the financial-year start and
                // Date: the first month of the year is 0, the month before it is -1, and the same
                // month a year later is 12.
                sb.Append(" Create view [drabetro sequel].vwCoreTransactionsOrForecastsRelativeMonth as");
                sb.Append(" /*");
                sb.Append("       Same as vwTransactionsOrForecasts but also compute the");
                sb.Append("       relative number of months between the Date and the");
                sb.Append("       start of the current fin year");
                sb.Append(" */");
                sb.Append(" Select      *,");
                sb.Append("             dateDiff(m, ");
                sb.Append("                   (select top 1 FinYearStart from vwFirstMonthInYear with (tabLockX)),");
                sb.Append("                   Date");
                sb.Append("             ) as MonthNo");
                sb.Append(" from        [drabetro sequel].vwCoreTransactionsOrForecasts");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ");
                // Turns each MonthNo into a column for one cashflow and account: MonthNo 0 to 11
                // go to M01 to M12 (MonthNo 3 lands in M04), negatives to Before and anything
                // above 11 to After. coalesce turns months without data into 0 rather than null.
                sb.Append(" Create view [drabetro sequel].vwCorePivot12Months as");
                sb.Append(" /*");
                sb.Append("       Compute a pivot table of vwTransactionsOrForecastsRelativeMonth ");
                sb.Append("       for the 12 months in the current financial year ");
                sb.Append("       plus totals of before and after");
                sb.Append(" */");
                sb.Append(" Select      CashflowID, AccCodeID, ");
                sb.Append("             coalesce(sum(Before),0) as Before,");
                sb.Append("             coalesce(sum(M01),0)    as M01,");
                sb.Append("             coalesce(sum(M02),0)    as M02,");
                sb.Append("             coalesce(sum(M03),0)    as M03,");
                sb.Append("             coalesce(sum(M04),0)    as M04,");
                sb.Append("             coalesce(sum(M05),0)    as M05,");
                sb.Append("             coalesce(sum(M06),0)    as M06,");
                sb.Append("             coalesce(sum(M07),0)    as M07,");
                sb.Append("             coalesce(sum(M08),0)    as M08,");
                sb.Append("             coalesce(sum(M09),0)    as M09,");
                sb.Append("             coalesce(sum(M10),0)    as M10,");
                sb.Append("             coalesce(sum(M11),0)    as M11,");
                sb.Append("             coalesce(sum(M12),0)    as M12,");
                sb.Append("             coalesce(sum(After),0)  as After");
                sb.Append(" from  ");
                sb.Append(" (");
                sb.Append("       select      CashflowID, AccCodeID, Date,");
                sb.Append("                   case when MonthNo < 0 then Amount end as Before,");
                sb.Append("                   case when MonthNo = 00 then Amount end as M01,");
                sb.Append("                   case when MonthNo = 01 then Amount end as M02,");
                sb.Append("                   case when MonthNo = 02 then Amount end as M03,");
                sb.Append("                   case when MonthNo = 03 then Amount end as M04,");
                sb.Append("                   case when MonthNo = 04 then Amount end as M05,");
                sb.Append("                   case when MonthNo = 05 then Amount end as M06,");
                sb.Append("                   case when MonthNo = 06 then Amount end as M07,");
                sb.Append("                   case when MonthNo = 07 then Amount end as M08,");
                sb.Append("                   case when MonthNo = 08 then Amount end as M09,");
                sb.Append("                   case when MonthNo = 09 then Amount end as M10,");
                sb.Append("                   case when MonthNo = 10 then Amount end as M11,");
                sb.Append("                   case when MonthNo = 11 then Amount end as M12,");
                sb.Append("                   case when MonthNo > 11 then Amount end as After");
                sb.Append("       from  [drabetro sequel].vwCoreTransactionsOrForecastsRelativeMonth");
                sb.Append(" ) as nestedQuery1");
                sb.Append(" group by    CashflowID, AccCodeID");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ");
                // The same pivot widened to 24 month columns; After now starts at MonthNo 24.
                sb.Append(" Create view [drabetro sequel].vwCorePivot24Months as");
                sb.Append(" /*");
                sb.Append("       Compute a pivot table of vwTransactionsOrForecastsRelativeMonth ");
                sb.Append("       for the 24 months in the current and next financial years");
                sb.Append("       plus totals of before and after");
                sb.Append(" */");
                sb.Append(" Select      CashflowID, AccCodeID, ");
                sb.Append("             coalesce(sum(Before),0) as Before,");
                sb.Append("             coalesce(sum(M01),0)    as M01,");
                sb.Append("             coalesce(sum(M02),0)    as M02,");
                sb.Append("             coalesce(sum(M03),0)    as M03,");
                sb.Append("             coalesce(sum(M04),0)    as M04,");
                sb.Append("             coalesce(sum(M05),0)    as M05,");
                sb.Append("             coalesce(sum(M06),0)    as M06,");
                sb.Append("             coalesce(sum(M07),0)    as M07,");
                sb.Append("             coalesce(sum(M08),0)    as M08,");
                sb.Append("             coalesce(sum(M09),0)    as M09,");
                sb.Append("             coalesce(sum(M10),0)    as M10,");
                sb.Append("             coalesce(sum(M11),0)    as M11,");
                sb.Append("             coalesce(sum(M12),0)    as M12,");
                sb.Append("             coalesce(sum(M13),0)    as M13,");
                sb.Append("             coalesce(sum(M14),0)    as M14,");
                sb.Append("             coalesce(sum(M15),0)    as M15,");
                sb.Append("             coalesce(sum(M16),0)    as M16,");
                sb.Append("             coalesce(sum(M17),0)    as M17,");
                sb.Append("             coalesce(sum(M18),0)    as M18,");
                sb.Append("             coalesce(sum(M19),0)    as M19,");
                sb.Append("             coalesce(sum(M20),0)    as M20,");
                sb.Append("             coalesce(sum(M21),0)    as M21,");
                sb.Append("             coalesce(sum(M22),0)    as M22,");
                sb.Append("             coalesce(sum(M23),0)    as M23,");
                sb.Append("             coalesce(sum(M24),0)    as M24,");
                sb.Append("             coalesce(sum(After),0)  as After");
                sb.Append(" from  ");
                sb.Append(" (");
                sb.Append("       select      CashflowID, AccCodeID, Date,");
                sb.Append("                   case when MonthNo < 0 then Amount end as Before,");
                sb.Append("                   case when MonthNo = 00 then Amount end as M01,");
                sb.Append("                   case when MonthNo = 01 then Amount end as M02,");
                sb.Append("                   case when MonthNo = 02 then Amount end as M03,");
                sb.Append("                   case when MonthNo = 03 then Amount end as M04,");
                sb.Append("                   case when MonthNo = 04 then Amount end as M05,");
                sb.Append("                   case when MonthNo = 05 then Amount end as M06,");
                sb.Append("                   case when MonthNo = 06 then Amount end as M07,");
                sb.Append("                   case when MonthNo = 07 then Amount end as M08,");
                sb.Append("                   case when MonthNo = 08 then Amount end as M09,");
                sb.Append("                   case when MonthNo = 09 then Amount end as M10,");
                sb.Append("                   case when MonthNo = 10 then Amount end as M11,");
                sb.Append("                   case when MonthNo = 11 then Amount end as M12,");
                sb.Append("                   case when MonthNo = 12 then Amount end as M13,");
                sb.Append("                   case when MonthNo = 13 then Amount end as M14,");
                sb.Append("                   case when MonthNo = 14 then Amount end as M15,");
                sb.Append("                   case when MonthNo = 15 then Amount end as M16,");
                sb.Append("                   case when MonthNo = 16 then Amount end as M17,");
                sb.Append("                   case when MonthNo = 17 then Amount end as M18,");
                sb.Append("                   case when MonthNo = 18 then Amount end as M19,");
                sb.Append("                   case when MonthNo = 19 then Amount end as M20,");
                sb.Append("                   case when MonthNo = 20 then Amount end as M21,");
                sb.Append("                   case when MonthNo = 21 then Amount end as M22,");
                sb.Append("                   case when MonthNo = 22 then Amount end as M23,");
                sb.Append("                   case when MonthNo = 23 then Amount end as M24,");
                sb.Append("                   case when MonthNo > 23 then Amount end as After");
                sb.Append("       from  [drabetro sequel].vwCoreTransactionsOrForecastsRelativeMonth");
                sb.Append(" ) as nestedQuery1");
                sb.Append(" group by    CashflowID, AccCodeID");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ");
                // The same pivot widened to 36 month columns; After starts at MonthNo 36.
                // CheckDatabaseFormat probes the last view of this method rather than this one.
                sb.Append(" Create view [drabetro sequel].vwCorePivot36Months as");
                sb.Append(" /*");
                sb.Append("       Compute a pivot table of vwTransactionsOrForecastsRelativeMonth ");
                sb.Append("       for the 36 months in the current and next two financial years");
                sb.Append("       plus totals of before and after");
                sb.Append(" */");
                sb.Append(" Select      CashflowID, AccCodeID, ");
                sb.Append("             coalesce(sum(Before),0) as Before,");
                sb.Append("             coalesce(sum(M01),0)    as M01,");
                sb.Append("             coalesce(sum(M02),0)    as M02,");
                sb.Append("             coalesce(sum(M03),0)    as M03,");
                sb.Append("             coalesce(sum(M04),0)    as M04,");
                sb.Append("             coalesce(sum(M05),0)    as M05,");
                sb.Append("             coalesce(sum(M06),0)    as M06,");
                sb.Append("             coalesce(sum(M07),0)    as M07,");
                sb.Append("             coalesce(sum(M08),0)    as M08,");
                sb.Append("             coalesce(sum(M09),0)    as M09,");
                sb.Append("             coalesce(sum(M10),0)    as M10,");
                sb.Append("             coalesce(sum(M11),0)    as M11,");
                sb.Append("             coalesce(sum(M12),0)    as M12,");
                sb.Append("             coalesce(sum(M13),0)    as M13,");
                sb.Append("             coalesce(sum(M14),0)    as M14,");
                sb.Append("             coalesce(sum(M15),0)    as M15,");
                sb.Append("             coalesce(sum(M16),0)    as M16,");
                sb.Append("             coalesce(sum(M17),0)    as M17,");
                sb.Append("             coalesce(sum(M18),0)    as M18,");
                sb.Append("             coalesce(sum(M19),0)    as M19,");
                sb.Append("             coalesce(sum(M20),0)    as M20,");
                sb.Append("             coalesce(sum(M21),0)    as M21,");
                sb.Append("             coalesce(sum(M22),0)    as M22,");
                sb.Append("             coalesce(sum(M23),0)    as M23,");
                sb.Append("             coalesce(sum(M24),0)    as M24,");
                sb.Append("             coalesce(sum(M25),0)    as M25,");
                sb.Append("             coalesce(sum(M26),0)    as M26,");
                sb.Append("             coalesce(sum(M27),0)    as M27,");
                sb.Append("             coalesce(sum(M28),0)    as M28,");
                sb.Append("             coalesce(sum(M29),0)    as M29,");
                sb.Append("             coalesce(sum(M30),0)    as M30,");
                sb.Append("             coalesce(sum(M31),0)    as M31,");
                sb.Append("             coalesce(sum(M32),0)    as M32,");
                sb.Append("             coalesce(sum(M33),0)    as M33,");
                sb.Append("             coalesce(sum(M34),0)    as M34,");
                sb.Append("             coalesce(sum(M35),0)    as M35,");
                sb.Append("             coalesce(sum(M36),0)    as M36,");
                sb.Append("             coalesce(sum(After),0)  as After");
                sb.Append(" from  ");
                sb.Append(" (");
                sb.Append("       select      CashflowID, AccCodeID, Date,");
                sb.Append("                   case when MonthNo < 0 then Amount end as Before,");
                sb.Append("                   case when MonthNo = 00 then Amount end as M01,");
                sb.Append("                   case when MonthNo = 01 then Amount end as M02,");
                sb.Append("                   case when MonthNo = 02 then Amount end as M03,");
                sb.Append("                   case when MonthNo = 03 then Amount end as M04,");
                sb.Append("                   case when MonthNo = 04 then Amount end as M05,");
                sb.Append("                   case when MonthNo = 05 then Amount end as M06,");
                sb.Append("                   case when MonthNo = 06 then Amount end as M07,");
                sb.Append("                   case when MonthNo = 07 then Amount end as M08,");
                sb.Append("                   case when MonthNo = 08 then Amount end as M09,");
                sb.Append("                   case when MonthNo = 09 then Amount end as M10,");
                sb.Append("                   case when MonthNo = 10 then Amount end as M11,");
                sb.Append("                   case when MonthNo = 11 then Amount end as M12,");
                sb.Append("                   case when MonthNo = 12 then Amount end as M13,");
                sb.Append("                   case when MonthNo = 13 then Amount end as M14,");
                sb.Append("                   case when MonthNo = 14 then Amount end as M15,");
                sb.Append("                   case when MonthNo = 15 then Amount end as M16,");
                sb.Append("                   case when MonthNo = 16 then Amount end as M17,");
                sb.Append("                   case when MonthNo = 17 then Amount end as M18,");
                sb.Append("                   case when MonthNo = 18 then Amount end as M19,");
                sb.Append("                   case when MonthNo = 19 then Amount end as M20,");
                sb.Append("                   case when MonthNo = 20 then Amount end as M21,");
                sb.Append("                   case when MonthNo = 21 then Amount end as M22,");
                sb.Append("                   case when MonthNo = 22 then Amount end as M23,");
                sb.Append("                   case when MonthNo = 23 then Amount end as M24,");
                sb.Append("                   case when MonthNo = 24 then Amount end as M25,");
                sb.Append("                   case when MonthNo = 25 then Amount end as M26,");
                sb.Append("                   case when MonthNo = 26 then Amount end as M27,");
                sb.Append("                   case when MonthNo = 27 then Amount end as M28,");
                sb.Append("                   case when MonthNo = 28 then Amount end as M29,");
                sb.Append("                   case when MonthNo = 29 then Amount end as M30,");
                sb.Append("                   case when MonthNo = 30 then Amount end as M31,");
                sb.Append("                   case when MonthNo = 31 then Amount end as M32,");
                sb.Append("                   case when MonthNo = 32 then Amount end as M33,");
                sb.Append("                   case when MonthNo = 33 then Amount end as M34,");
                sb.Append("                   case when MonthNo = 34 then Amount end as M35,");
                sb.Append("                   case when MonthNo = 35 then Amount end as M36,");
                sb.Append("                   case when MonthNo > 35 then Amount end as After");
                sb.Append("       from  [drabetro sequel].vwCoreTransactionsOrForecastsRelativeMonth");
                sb.Append(" ) as nestedQuery1");
                sb.Append(" group by    CashflowID, AccCodeID");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ");
                // Adds MonthNo to the actuals alone, measured from the same financial-year start,
                // for the transaction-only pivots.
                sb.Append(" Create view [drabetro sequel].vwCoreTransactionsCoercedRelativeMonth as");
                sb.Append(" /*");
                sb.Append("       As vwTransactionsCoerced but also adding the relative number ");
                sb.Append("       of months between each transaction date and the start of the current fin year");
                sb.Append(" */");
                sb.Append(" Select      *,");
                sb.Append("             dateDiff(m, ");
                sb.Append("                   (select top 1 FinYearStart from vwFirstMonthInYear with (tabLockX)),");
                sb.Append("                   tDate");
                sb.Append("             ) as MonthNo");
                sb.Append(" from        [drabetro sequel].vwCoreTransactionsCoerced");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ");
                // Adds MonthNo to the forecasts alone, for the forecast-only pivots.
                sb.Append(" Create view [drabetro sequel].vwCoreForecastsCoercedRelativeMonth as");
                sb.Append(" /*");
                sb.Append("       As vwForecastsCoerced but also compute the ");
                sb.Append("       relative number of months between each forecast date ");
                sb.Append("       and the start of the current fin year");
                sb.Append(" */");
                sb.Append(" Select      *,");
                sb.Append("             dateDiff(m, ");
                sb.Append("                   (select top 1 FinYearStart from vwFirstMonthInYear with (tabLockX)),");
                sb.Append("                   fDate");
                sb.Append("             ) as MonthNo");
                sb.Append(" from        [drabetro sequel].vwCoreForecastsCoerced");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ");
                // Actuals-only pivot; the month columns carry a t prefix (tM01 to tM12) so they
                // can sit beside forecast columns in one query, while Before and After keep their
                // plain names.
                sb.Append(" Create view [drabetro sequel].vwCoreTransactionsPivot12Months as");
                sb.Append(" /*");
                sb.Append("       Compute a pivot table of vwTransactionsCoercedRelativeMonth ");
                sb.Append("       for the 12 months in the current financial year ");
                sb.Append("       plus totals of before and after");
                sb.Append(" */");
                sb.Append(" Select      tCashflowID, tAccCodeID, ");
                sb.Append("             coalesce(sum(Before),0) as Before,");
                sb.Append("             coalesce(sum(M01),0)    as tM01,");
                sb.Append("             coalesce(sum(M02),0)    as tM02,");
                sb.Append("             coalesce(sum(M03),0)    as tM03,");
                sb.Append("             coalesce(sum(M04),0)    as tM04,");
                sb.Append("             coalesce(sum(M05),0)    as tM05,");
                sb.Append("             coalesce(sum(M06),0)    as tM06,");
                sb.Append("             coalesce(sum(M07),0)    as tM07,");
                sb.Append("             coalesce(sum(M08),0)    as tM08,");
                sb.Append("             coalesce(sum(M09),0)    as tM09,");
                sb.Append("             coalesce(sum(M10),0)    as tM10,");
                sb.Append("             coalesce(sum(M11),0)    as tM11,");
                sb.Append("             coalesce(sum(M12),0)    as tM12,");
                sb.Append("             coalesce(sum(After),0)  as After");
                sb.Append(" from  ");
                sb.Append(" (");
                sb.Append("       select      tCashflowID, tAccCodeID, tDate,");
                sb.Append("                   case when MonthNo < 0 then tAmount end as Before,");
                sb.Append("                   case when MonthNo = 00 then tAmount end as M01,");
                sb.Append("                   case when MonthNo = 01 then tAmount end as M02,");
                sb.Append("                   case when MonthNo = 02 then tAmount end as M03,");
                sb.Append("                   case when MonthNo = 03 then tAmount end as M04,");
                sb.Append("                   case when MonthNo = 04 then tAmount end as M05,");
                sb.Append("                   case when MonthNo = 05 then tAmount end as M06,");
                sb.Append("                   case when MonthNo = 06 then tAmount end as M07,");
                sb.Append("                   case when MonthNo = 07 then tAmount end as M08,");
                sb.Append("                   case when MonthNo = 08 then tAmount end as M09,");
                sb.Append("                   case when MonthNo = 09 then tAmount end as M10,");
                sb.Append("                   case when MonthNo = 10 then tAmount end as M11,");
                sb.Append("                   case when MonthNo = 11 then tAmount end as M12,");
                sb.Append("                   case when MonthNo > 11 then tAmount end as After");
                sb.Append("       from  [drabetro sequel].vwCoreTransactionsCoercedRelativeMonth");
                sb.Append(" ) as nestedQuery1");
                sb.Append(" group by    tCashflowID, tAccCodeID");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ");
                // Actuals-only pivot over 24 months, same column scheme.
                sb.Append(" Create view [drabetro sequel].vwCoreTransactionsPivot24Months as");
                sb.Append(" /*");
                sb.Append("       Compute a pivot table of vwTransactionsCoercedRelativeMonth ");
                sb.Append("       for the 24 months in the current and next financial years");
                sb.Append("       plus totals of before and after");
                sb.Append(" */");
                sb.Append(" Select      tCashflowID, tAccCodeID, ");
                sb.Append("             coalesce(sum(Before),0) as Before,");
                sb.Append("             coalesce(sum(M01),0)    as tM01,");
                sb.Append("             coalesce(sum(M02),0)    as tM02,");
                sb.Append("             coalesce(sum(M03),0)    as tM03,");
                sb.Append("             coalesce(sum(M04),0)    as tM04,");
                sb.Append("             coalesce(sum(M05),0)    as tM05,");
                sb.Append("             coalesce(sum(M06),0)    as tM06,");
                sb.Append("             coalesce(sum(M07),0)    as tM07,");
                sb.Append("             coalesce(sum(M08),0)    as tM08,");
                sb.Append("             coalesce(sum(M09),0)    as tM09,");
                sb.Append("             coalesce(sum(M10),0)    as tM10,");
                sb.Append("             coalesce(sum(M11),0)    as tM11,");
                sb.Append("             coalesce(sum(M12),0)    as tM12,");
                sb.Append("             coalesce(sum(M13),0)    as tM13,");
                sb.Append("             coalesce(sum(M14),0)    as tM14,");
                sb.Append("             coalesce(sum(M15),0)    as tM15,");
                sb.Append("             coalesce(sum(M16),0)    as tM16,");
                sb.Append("             coalesce(sum(M17),0)    as tM17,");
                sb.Append("             coalesce(sum(M18),0)    as tM18,");
                sb.Append("             coalesce(sum(M19),0)    as tM19,");
                sb.Append("             coalesce(sum(M20),0)    as tM20,");
                sb.Append("             coalesce(sum(M21),0)    as tM21,");
                sb.Append("             coalesce(sum(M22),0)    as tM22,");
                sb.Append("             coalesce(sum(M23),0)    as tM23,");
                sb.Append("             coalesce(sum(M24),0)    as tM24,");
                sb.Append("             coalesce(sum(After),0)  as After");
                sb.Append(" from  ");
                sb.Append(" (");
                sb.Append("       select      tCashflowID, tAccCodeID, tDate,");
                sb.Append("                   case when MonthNo < 0 then tAmount end as Before,");
                sb.Append("                   case when MonthNo = 00 then tAmount end as M01,");
                sb.Append("                   case when MonthNo = 01 then tAmount end as M02,");
                sb.Append("                   case when MonthNo = 02 then tAmount end as M03,");
                sb.Append("                   case when MonthNo = 03 then tAmount end as M04,");
                sb.Append("                   case when MonthNo = 04 then tAmount end as M05,");
                sb.Append("                   case when MonthNo = 05 then tAmount end as M06,");
                sb.Append("                   case when MonthNo = 06 then tAmount end as M07,");
                sb.Append("                   case when MonthNo = 07 then tAmount end as M08,");
                sb.Append("                   case when MonthNo = 08 then tAmount end as M09,");
                sb.Append("                   case when MonthNo = 09 then tAmount end as M10,");
                sb.Append("                   case when MonthNo = 10 then tAmount end as M11,");
                sb.Append("                   case when MonthNo = 11 then tAmount end as M12,");
                sb.Append("                   case when MonthNo = 12 then tAmount end as M13,");
                sb.Append("                   case when MonthNo = 13 then tAmount end as M14,");
                sb.Append("                   case when MonthNo = 14 then tAmount end as M15,");
                sb.Append("                   case when MonthNo = 15 then tAmount end as M16,");
                sb.Append("                   case when MonthNo = 16 then tAmount end as M17,");
                sb.Append("                   case when MonthNo = 17 then tAmount end as M18,");
                sb.Append("                   case when MonthNo = 18 then tAmount end as M19,");
                sb.Append("                   case when MonthNo = 19 then tAmount end as M20,");
                sb.Append("                   case when MonthNo = 20 then tAmount end as M21,");
                sb.Append("                   case when MonthNo = 21 then tAmount end as M22,");
                sb.Append("                   case when MonthNo = 22 then tAmount end as M23,");
                sb.Append("                   case when MonthNo = 23 then tAmount end as M24,");
                sb.Append("                   case when MonthNo > 23 then tAmount end as After");
                sb.Append("       from  [drabetro sequel].vwCoreTransactionsCoercedRelativeMonth");
                sb.Append(" ) as nestedQuery1");
                sb.Append(" group by    tCashflowID, tAccCodeID");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ");
                // Actuals-only pivot over 36 months, same column scheme.
                sb.Append(" Create view [drabetro sequel].vwCoreTransactionsPivot36Months as");
                sb.Append(" /*");
                sb.Append("       Compute a pivot table of vwTransactionsCoercedRelativeMonth ");
                sb.Append("       for the 36 months in the current and next two financial years");
                sb.Append("       plus totals of before and after");
                sb.Append(" */");
                sb.Append(" Select      tCashflowID, tAccCodeID, ");
                sb.Append("             coalesce(sum(Before),0) as Before,");
                sb.Append("             coalesce(sum(M01),0)    as tM01,");
                sb.Append("             coalesce(sum(M02),0)    as tM02,");
                sb.Append("             coalesce(sum(M03),0)    as tM03,");
                sb.Append("             coalesce(sum(M04),0)    as tM04,");
                sb.Append("             coalesce(sum(M05),0)    as tM05,");
                sb.Append("             coalesce(sum(M06),0)    as tM06,");
                sb.Append("             coalesce(sum(M07),0)    as tM07,");
                sb.Append("             coalesce(sum(M08),0)    as tM08,");
                sb.Append("             coalesce(sum(M09),0)    as tM09,");
                sb.Append("             coalesce(sum(M10),0)    as tM10,");
                sb.Append("             coalesce(sum(M11),0)    as tM11,");
                sb.Append("             coalesce(sum(M12),0)    as tM12,");
                sb.Append("             coalesce(sum(M13),0)    as tM13,");
                sb.Append("             coalesce(sum(M14),0)    as tM14,");
                sb.Append("             coalesce(sum(M15),0)    as tM15,");
                sb.Append("             coalesce(sum(M16),0)    as tM16,");
                sb.Append("             coalesce(sum(M17),0)    as tM17,");
                sb.Append("             coalesce(sum(M18),0)    as tM18,");
                sb.Append("             coalesce(sum(M19),0)    as tM19,");
                sb.Append("             coalesce(sum(M20),0)    as tM20,");
                sb.Append("             coalesce(sum(M21),0)    as tM21,");
                sb.Append("             coalesce(sum(M22),0)    as tM22,");
                sb.Append("             coalesce(sum(M23),0)    as tM23,");
                sb.Append("             coalesce(sum(M24),0)    as tM24,");
                sb.Append("             coalesce(sum(M25),0)    as tM25,");
                sb.Append("             coalesce(sum(M26),0)    as tM26,");
                sb.Append("             coalesce(sum(M27),0)    as tM27,");
                sb.Append("             coalesce(sum(M28),0)    as tM28,");
                sb.Append("             coalesce(sum(M29),0)    as tM29,");
                sb.Append("             coalesce(sum(M30),0)    as tM30,");
                sb.Append("             coalesce(sum(M31),0)    as tM31,");
                sb.Append("             coalesce(sum(M32),0)    as tM32,");
                sb.Append("             coalesce(sum(M33),0)    as tM33,");
                sb.Append("             coalesce(sum(M34),0)    as tM34,");
                sb.Append("             coalesce(sum(M35),0)    as tM35,");
                sb.Append("             coalesce(sum(M36),0)    as tM36,");
                sb.Append("             coalesce(sum(After),0)  as After");
                sb.Append(" from  ");
                sb.Append(" (");
                sb.Append("       select      tCashflowID, tAccCodeID, tDate,");
                sb.Append("                   case when MonthNo < 0 then tAmount end as Before,");
                sb.Append("                   case when MonthNo = 00 then tAmount end as M01,");
                sb.Append("                   case when MonthNo = 01 then tAmount end as M02,");
                sb.Append("                   case when MonthNo = 02 then tAmount end as M03,");
                sb.Append("                   case when MonthNo = 03 then tAmount end as M04,");
                sb.Append("                   case when MonthNo = 04 then tAmount end as M05,");
                sb.Append("                   case when MonthNo = 05 then tAmount end as M06,");
                sb.Append("                   case when MonthNo = 06 then tAmount end as M07,");
                sb.Append("                   case when MonthNo = 07 then tAmount end as M08,");
                sb.Append("                   case when MonthNo = 08 then tAmount end as M09,");
                sb.Append("                   case when MonthNo = 09 then tAmount end as M10,");
                sb.Append("                   case when MonthNo = 10 then tAmount end as M11,");
                sb.Append("                   case when MonthNo = 11 then tAmount end as M12,");
                sb.Append("                   case when MonthNo = 12 then tAmount end as M13,");
                sb.Append("                   case when MonthNo = 13 then tAmount end as M14,");
                sb.Append("                   case when MonthNo = 14 then tAmount end as M15,");
                sb.Append("                   case when MonthNo = 15 then tAmount end as M16,");
                sb.Append("                   case when MonthNo = 16 then tAmount end as M17,");
                sb.Append("                   case when MonthNo = 17 then tAmount end as M18,");
                sb.Append("                   case when MonthNo = 18 then tAmount end as M19,");
                sb.Append("                   case when MonthNo = 19 then tAmount end as M20,");
                sb.Append("                   case when MonthNo = 20 then tAmount end as M21,");
                sb.Append("                   case when MonthNo = 21 then tAmount end as M22,");
                sb.Append("                   case when MonthNo = 22 then tAmount end as M23,");
                sb.Append("                   case when MonthNo = 23 then tAmount end as M24,");
                sb.Append("                   case when MonthNo = 24 then tAmount end as M25,");
                sb.Append("                   case when MonthNo = 25 then tAmount end as M26,");
                sb.Append("                   case when MonthNo = 26 then tAmount end as M27,");
                sb.Append("                   case when MonthNo = 27 then tAmount end as M28,");
                sb.Append("                   case when MonthNo = 28 then tAmount end as M29,");
                sb.Append("                   case when MonthNo = 29 then tAmount end as M30,");
                sb.Append("                   case when MonthNo = 30 then tAmount end as M31,");
                sb.Append("                   case when MonthNo = 31 then tAmount end as M32,");
                sb.Append("                   case when MonthNo = 32 then tAmount end as M33,");
                sb.Append("                   case when MonthNo = 33 then tAmount end as M34,");
                sb.Append("                   case when MonthNo = 34 then tAmount end as M35,");
                sb.Append("                   case when MonthNo = 35 then tAmount end as M36,");
                sb.Append("                   case when MonthNo > 35 then tAmount end as After");
                sb.Append("       from  [drabetro sequel].vwCoreTransactionsCoercedRelativeMonth");
                sb.Append(" ) as nestedQuery1");
                sb.Append(" group by    tCashflowID, tAccCodeID");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ");
                // Forecast-only pivot with fM01 to fM12 columns, built from the forecast
                // relative-month view.
                sb.Append(" Create view [drabetro sequel].vwCoreForecastsPivot12Months as");
                sb.Append(" /*");
                sb.Append("       Compute a pivot table of vwForecastsCoercedRelativeMonth ");
                sb.Append("       for the 12 months in the current financial year ");
                sb.Append("       plus totals of before and after");
                sb.Append(" */");
                sb.Append(" Select      fCashflowID, fAccCodeID, ");
                sb.Append("             coalesce(sum(Before),0) as Before,");
                sb.Append("             coalesce(sum(M01),0)    as fM01,");
                sb.Append("             coalesce(sum(M02),0)    as fM02,");
                sb.Append("             coalesce(sum(M03),0)    as fM03,");
                sb.Append("             coalesce(sum(M04),0)    as fM04,");
                sb.Append("             coalesce(sum(M05),0)    as fM05,");
                sb.Append("             coalesce(sum(M06),0)    as fM06,");
                sb.Append("             coalesce(sum(M07),0)    as fM07,");
                sb.Append("             coalesce(sum(M08),0)    as fM08,");
                sb.Append("             coalesce(sum(M09),0)    as fM09,");
                sb.Append("             coalesce(sum(M10),0)    as fM10,");
                sb.Append("             coalesce(sum(M11),0)    as fM11,");
                sb.Append("             coalesce(sum(M12),0)    as fM12,");
                sb.Append("             coalesce(sum(After),0)  as After");
                sb.Append(" from  ");
                sb.Append(" (");
                sb.Append("       select      fCashflowID, fAccCodeID, fDate,");
                sb.Append("                   case when MonthNo < 0 then fAmount end as Before,");
                sb.Append("                   case when MonthNo = 00 then fAmount end as M01,");
                sb.Append("                   case when MonthNo = 01 then fAmount end as M02,");
                sb.Append("                   case when MonthNo = 02 then fAmount end as M03,");
                sb.Append("                   case when MonthNo = 03 then fAmount end as M04,");
                sb.Append("                   case when MonthNo = 04 then fAmount end as M05,");
                sb.Append("                   case when MonthNo = 05 then fAmount end as M06,");
                sb.Append("                   case when MonthNo = 06 then fAmount end as M07,");
                sb.Append("                   case when MonthNo = 07 then fAmount end as M08,");
                sb.Append("                   case when MonthNo = 08 then fAmount end as M09,");
                sb.Append("                   case when MonthNo = 09 then fAmount end as M10,");
                sb.Append("                   case when MonthNo = 10 then fAmount end as M11,");
                sb.Append("                   case when MonthNo = 11 then fAmount end as M12,");
                sb.Append("                   case when MonthNo > 11 then fAmount end as After");
                sb.Append("       from  [drabetro sequel].vwCoreForecastsCoercedRelativeMonth");
                sb.Append(" ) as nestedQuery1");
                sb.Append(" group by    fCashflowID, fAccCodeID");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ");
                // Forecast-only pivot over 24 months.
                sb.Append(" Create view [drabetro sequel].vwCoreForecastsPivot24Months as");
                sb.Append(" /*");
                sb.Append("       Compute a pivot table of vwForecastsCoercedRelativeMonth ");
                sb.Append("       for the 24 months in the current and next financial years");
                sb.Append("       plus totals of before and after");
                sb.Append(" */");
                sb.Append(" Select      fCashflowID, fAccCodeID, ");
                sb.Append("             coalesce(sum(Before),0) as Before,");
                sb.Append("             coalesce(sum(M01),0)    as fM01,");
                sb.Append("             coalesce(sum(M02),0)    as fM02,");
                sb.Append("             coalesce(sum(M03),0)    as fM03,");
                sb.Append("             coalesce(sum(M04),0)    as fM04,");
                sb.Append("             coalesce(sum(M05),0)    as fM05,");
                sb.Append("             coalesce(sum(M06),0)    as fM06,");
                sb.Append("             coalesce(sum(M07),0)    as fM07,");
                sb.Append("             coalesce(sum(M08),0)    as fM08,");
                sb.Append("             coalesce(sum(M09),0)    as fM09,");
                sb.Append("             coalesce(sum(M10),0)    as fM10,");
                sb.Append("             coalesce(sum(M11),0)    as fM11,");
                sb.Append("             coalesce(sum(M12),0)    as fM12,");
                sb.Append("             coalesce(sum(M13),0)    as fM13,");
                sb.Append("             coalesce(sum(M14),0)    as fM14,");
                sb.Append("             coalesce(sum(M15),0)    as fM15,");
                sb.Append("             coalesce(sum(M16),0)    as fM16,");
                sb.Append("             coalesce(sum(M17),0)    as fM17,");
                sb.Append("             coalesce(sum(M18),0)    as fM18,");
                sb.Append("             coalesce(sum(M19),0)    as fM19,");
                sb.Append("             coalesce(sum(M20),0)    as fM20,");
                sb.Append("             coalesce(sum(M21),0)    as fM21,");
                sb.Append("             coalesce(sum(M22),0)    as fM22,");
                sb.Append("             coalesce(sum(M23),0)    as fM23,");
                sb.Append("             coalesce(sum(M24),0)    as fM24,");
                sb.Append("             coalesce(sum(After),0)  as After");
                sb.Append(" from  ");
                sb.Append(" (");
                sb.Append("       select      fCashflowID, fAccCodeID, fDate,");
                sb.Append("                   case when MonthNo < 0 then fAmount end as Before,");
                sb.Append("                   case when MonthNo = 00 then fAmount end as M01,");
                sb.Append("                   case when MonthNo = 01 then fAmount end as M02,");
                sb.Append("                   case when MonthNo = 02 then fAmount end as M03,");
                sb.Append("                   case when MonthNo = 03 then fAmount end as M04,");
                sb.Append("                   case when MonthNo = 04 then fAmount end as M05,");
                sb.Append("                   case when MonthNo = 05 then fAmount end as M06,");
                sb.Append("                   case when MonthNo = 06 then fAmount end as M07,");
                sb.Append("                   case when MonthNo = 07 then fAmount end as M08,");
                sb.Append("                   case when MonthNo = 08 then fAmount end as M09,");
                sb.Append("                   case when MonthNo = 09 then fAmount end as M10,");
                sb.Append("                   case when MonthNo = 10 then fAmount end as M11,");
                sb.Append("                   case when MonthNo = 11 then fAmount end as M12,");
                sb.Append("                   case when MonthNo = 12 then fAmount end as M13,");
                sb.Append("                   case when MonthNo = 13 then fAmount end as M14,");
                sb.Append("                   case when MonthNo = 14 then fAmount end as M15,");
                sb.Append("                   case when MonthNo = 15 then fAmount end as M16,");
                sb.Append("                   case when MonthNo = 16 then fAmount end as M17,");
                sb.Append("                   case when MonthNo = 17 then fAmount end as M18,");
                sb.Append("                   case when MonthNo = 18 then fAmount end as M19,");
                sb.Append("                   case when MonthNo = 19 then fAmount end as M20,");
                sb.Append("                   case when MonthNo = 20 then fAmount end as M21,");
                sb.Append("                   case when MonthNo = 21 then fAmount end as M22,");
                sb.Append("                   case when MonthNo = 22 then fAmount end as M23,");
                sb.Append("                   case when MonthNo = 23 then fAmount end as M24,");
                sb.Append("                   case when MonthNo > 23 then fAmount end as After");
                sb.Append("       from  [drabetro sequel].vwCoreForecastsCoercedRelativeMonth");
                sb.Append(" ) as nestedQuery1");
                sb.Append(" group by    fCashflowID, fAccCodeID");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ");
                // Forecast-only pivot over 36 months; its fCashflowID column is what
                // CheckDatabaseFormat probes to decide whether this method must run.
                sb.Append(" Create view [drabetro sequel].vwCoreForecastsPivot36Months as");
                sb.Append(" /*");
                sb.Append("       Compute a pivot table of vwForecastsCoercedRelativeMonth ");
                sb.Append("       for the 36 months in the current and next two financial years");
                sb.Append("       plus totals of before and after");
                sb.Append(" */");
                sb.Append(" Select      fCashflowID, fAccCodeID, ");
                sb.Append("             coalesce(sum(Before),0) as Before,");
                sb.Append("             coalesce(sum(M01),0)    as fM01,");
                sb.Append("             coalesce(sum(M02),0)    as fM02,");
                sb.Append("             coalesce(sum(M03),0)    as fM03,");
                sb.Append("             coalesce(sum(M04),0)    as fM04,");
                sb.Append("             coalesce(sum(M05),0)    as fM05,");
                sb.Append("             coalesce(sum(M06),0)    as fM06,");
                sb.Append("             coalesce(sum(M07),0)    as fM07,");
                sb.Append("             coalesce(sum(M08),0)    as fM08,");
                sb.Append("             coalesce(sum(M09),0)    as fM09,");
                sb.Append("             coalesce(sum(M10),0)    as fM10,");
                sb.Append("             coalesce(sum(M11),0)    as fM11,");
                sb.Append("             coalesce(sum(M12),0)    as fM12,");
                sb.Append("             coalesce(sum(M13),0)    as fM13,");
                sb.Append("             coalesce(sum(M14),0)    as fM14,");
                sb.Append("             coalesce(sum(M15),0)    as fM15,");
                sb.Append("             coalesce(sum(M16),0)    as fM16,");
                sb.Append("             coalesce(sum(M17),0)    as fM17,");
                sb.Append("             coalesce(sum(M18),0)    as fM18,");
                sb.Append("             coalesce(sum(M19),0)    as fM19,");
                sb.Append("             coalesce(sum(M20),0)    as fM20,");
                sb.Append("             coalesce(sum(M21),0)    as fM21,");
                sb.Append("             coalesce(sum(M22),0)    as fM22,");
                sb.Append("             coalesce(sum(M23),0)    as fM23,");
                sb.Append("             coalesce(sum(M24),0)    as fM24,");
                sb.Append("             coalesce(sum(M25),0)    as fM25,");
                sb.Append("             coalesce(sum(M26),0)    as fM26,");
                sb.Append("             coalesce(sum(M27),0)    as fM27,");
                sb.Append("             coalesce(sum(M28),0)    as fM28,");
                sb.Append("             coalesce(sum(M29),0)    as fM29,");
                sb.Append("             coalesce(sum(M30),0)    as fM30,");
                sb.Append("             coalesce(sum(M31),0)    as fM31,");
                sb.Append("             coalesce(sum(M32),0)    as fM32,");
                sb.Append("             coalesce(sum(M33),0)    as fM33,");
                sb.Append("             coalesce(sum(M34),0)    as fM34,");
                sb.Append("             coalesce(sum(M35),0)    as fM35,");
                sb.Append("             coalesce(sum(M36),0)    as fM36,");
                sb.Append("             coalesce(sum(After),0)  as After");
                sb.Append(" from  ");
                sb.Append(" (");
                sb.Append("       select      fCashflowID, fAccCodeID, fDate,");
                sb.Append("                   case when MonthNo < 0 then fAmount end as Before,");
                sb.Append("                   case when MonthNo = 00 then fAmount end as M01,");
                sb.Append("                   case when MonthNo = 01 then fAmount end as M02,");
                sb.Append("                   case when MonthNo = 02 then fAmount end as M03,");
                sb.Append("                   case when MonthNo = 03 then fAmount end as M04,");
                sb.Append("                   case when MonthNo = 04 then fAmount end as M05,");
                sb.Append("                   case when MonthNo = 05 then fAmount end as M06,");
                sb.Append("                   case when MonthNo = 06 then fAmount end as M07,");
                sb.Append("                   case when MonthNo = 07 then fAmount end as M08,");
                sb.Append("                   case when MonthNo = 08 then fAmount end as M09,");
                sb.Append("                   case when MonthNo = 09 then fAmount end as M10,");
                sb.Append("                   case when MonthNo = 10 then fAmount end as M11,");
                sb.Append("                   case when MonthNo = 11 then fAmount end as M12,");
                sb.Append("                   case when MonthNo = 12 then fAmount end as M13,");
                sb.Append("                   case when MonthNo = 13 then fAmount end as M14,");
                sb.Append("                   case when MonthNo = 14 then fAmount end as M15,");
                sb.Append("                   case when MonthNo = 15 then fAmount end as M16,");
                sb.Append("                   case when MonthNo = 16 then fAmount end as M17,");
                sb.Append("                   case when MonthNo = 17 then fAmount end as M18,");
                sb.Append("                   case when MonthNo = 18 then fAmount end as M19,");
                sb.Append("                   case when MonthNo = 19 then fAmount end as M20,");
                sb.Append("                   case when MonthNo = 20 then fAmount end as M21,");
                sb.Append("                   case when MonthNo = 21 then fAmount end as M22,");
                sb.Append("                   case when MonthNo = 22 then fAmount end as M23,");
                sb.Append("                   case when MonthNo = 23 then fAmount end as M24,");
                sb.Append("                   case when MonthNo = 24 then fAmount end as M25,");
                sb.Append("                   case when MonthNo = 25 then fAmount end as M26,");
                sb.Append("                   case when MonthNo = 26 then fAmount end as M27,");
                sb.Append("                   case when MonthNo = 27 then fAmount end as M28,");
                sb.Append("                   case when MonthNo = 28 then fAmount end as M29,");
                sb.Append("                   case when MonthNo = 29 then fAmount end as M30,");
                sb.Append("                   case when MonthNo = 30 then fAmount end as M31,");
                sb.Append("                   case when MonthNo = 31 then fAmount end as M32,");
                sb.Append("                   case when MonthNo = 32 then fAmount end as M33,");
                sb.Append("                   case when MonthNo = 33 then fAmount end as M34,");
                sb.Append("                   case when MonthNo = 34 then fAmount end as M35,");
                sb.Append("                   case when MonthNo = 35 then fAmount end as M36,");
                sb.Append("                   case when MonthNo > 35 then fAmount end as After");
                sb.Append("       from  [drabetro sequel].vwCoreForecastsCoercedRelativeMonth");
                sb.Append(" ) as nestedQuery1");
                sb.Append(" group by    fCashflowID, fAccCodeID");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the per-view try blocks end up here; they are recorded in
                // the VB error state and not logged.
                SetProjectError(ex);
                var err = ex;
                ClearProjectError();
            }
            finally
            {
                sb = default;
            }
        }
        #endregion
        #region Attributes
        /// <summary>
        /// Rebuilds a view with one column per project attribute, so each project appears on a
        /// single row. Three builders are nested: sb is the outer grouping query, sb1 turns each
        /// attribute row into its own column, and sb2 filters the link rows to the listed
        /// attributes. The view is dropped and created again on each call so added or renamed
        /// attributes appear.
        /// </summary>
        public void CreateProjectAttributesView()
        {
            var sb = new StringBuilder();
            sb.Append("CREATE VIEW [drabetro sequel].vwAllProjectAttributes AS ");
            sb.Append("\r\n");
            sb.Append("    SELECT      pilProjectID");
            sb.Append("\r\n");
            var sb1 = new StringBuilder();
            sb1.Append("      select      pilProjectID");
            sb1.Append("\r\n");
            var sb2 = new StringBuilder();
            sb2.Append("        select      pilProjectID, pilValue, pilProjectInfoID");
            sb2.Append("\r\n");
            sb2.Append("        from        [drabetro sequel].ProjectInfoLinks with (tablockx)");
            sb2.Append("\r\n");
            // The IN list is left open here and filled with one quoted id per attribute in the
            // loop.
            sb2.Append("        where       pilProjectInfoID in (");

            // Attributes with piType 0 are left out; ids are converted to text so they can be
            // written into the SQL as literals.
            string sql = "Select     convert(varchar(40),piID), piDisplay \r\nfrom       [drabetro sequel].ProjectInformation with (tablockx) \r\nwhere      piType <> 0\r\norder by   piParentOrder DESC";
            var dt = this.GetDataTable(sql);
            foreach (DataRow row in dt.Rows)
            {
                string guidValue = Conversions.ToString(row[0]);
                // Display names become column names in brackets, so a ']' is doubled: "a]b"
                // becomes [a]]b].
                string name = Conversions.ToString(row[1]).Replace("]", "]]");
                // In the outer query each attribute column is min() over the project's rows; since
                // the inner query leaves null in every other attribute's column, min picks the one
                // value present.
                sb.Append(",");
                sb.Append("\r\n");
                sb.Append("            min([");
                sb.Append(name);
                sb.Append("]) as [");
                sb.Append(name);
                sb.Append("]");

                sb2.Append("\r\n");
                // Each id is written with a trailing comma; the newID() appended after the loop
                // closes the list.
                sb2.Append("'");
                sb2.Append(guidValue);
                sb2.Append("',");

                sb1.Append(",");
                sb1.Append("\r\n");
                // One case expression per attribute copies pilValue only into that attribute's
                // column.
                sb1.Append("                case when pilProjectInfoID='");
                sb1.Append(guidValue);
                sb1.Append("' then pilValue end as [");
                sb1.Append(name);
                sb1.Append("]");
            }

            sb2.Append("\r\n");
            // newID() never equals a stored id, so it only absorbs the last comma and keeps the IN
            // list valid when no attributes were found.
            sb2.Append("                newID())");

            sb1.Append("\r\n");
            sb1.Append("        from  ");
            sb1.Append("\r\n");
            sb1.Append("        (");
            sb1.Append("\r\n");
            sb1.Append(sb2.ToString());
            sb1.Append("\r\n");
            sb1.Append("        ) as b");

            sb.Append("\r\n");
            sb.Append("    from");
            sb.Append("\r\n");
            sb.Append("    (");
            sb.Append("\r\n");
            sb.Append(sb1.ToString());
            sb.Append("\r\n");
            sb.Append("    ) as a");
            sb.Append("\r\n");
            sb.Append("    group by pilProjectID");
            sb.Append("\r\n");

            // The drop runs first because CREATE VIEW fails when the view already exists; ExecSQL
            // logs rather than throws, so a failed create leaves no view.
            this.ExecSQL("if exists(select * from sysObjects where name='vwAllProjectAttributes') \r\n   drop view [drabetro sequel].vwAllProjectAttributes");
            this.ExecSQL(sb.ToString());


        }

        /// <summary>
        /// Same construction as the project view, over cashflow attribute values, grouped per
        /// cashflow.
        /// </summary>
        public void CreateCashflowAttributesView()
        {
           
            var sb = new StringBuilder();
            sb.Append("CREATE VIEW [drabetro sequel].vwAllCashflowAttributes AS ");
            sb.Append("\r\n");
            sb.Append("    SELECT      cavCashflowID");
            sb.Append("\r\n");
            var sb1 = new StringBuilder();
            sb1.Append("      select      cavCashflowID");
            sb1.Append("\r\n");
            var sb2 = new StringBuilder();
            sb2.Append("        select      cavCashflowID, cavValue, cavAttributeID");
            sb2.Append("\r\n");
            sb2.Append("        from        [drabetro sequel].CashflowAttributeValues with (tablockx)");
            sb2.Append("\r\n");
            sb2.Append("        where       cavAttributeID in (");
            // Cashflow attributes with caType 0 are left out, matching the project view's rule.
            string sql = "Select     convert(varchar(40),caID), caDisplay \r\nfrom       [drabetro sequel].CashflowAttributes with (tablockx) \r\nwhere      caType <> 0\r\norder by   caParentOrder DESC";
            var dt = this.GetDataTable(sql);
            foreach (DataRow row in dt.Rows)
            {
                string guidValue = Conversions.ToString(row[0]);
                string name = Conversions.ToString(row[1]).Replace("]", "]]");
                sb.Append(",");
                sb.Append("\r\n");
                sb.Append("            min([");
                sb.Append(name);
                sb.Append("]) as [");
                sb.Append(name);
                sb.Append("]");

                sb2.Append("\r\n");
                sb2.Append("'");
                sb2.Append(guidValue);
                sb2.Append("',");

                sb1.Append(",");
                sb1.Append("\r\n");
                sb1.Append("                case when cavAttributeID='");
                sb1.Append(guidValue);
                sb1.Append("' then cavValue end as [");
                sb1.Append(name);
                sb1.Append("]");
            }

            sb2.Append("\r\n");
            // As in the project view, newID() closes the IN list after the trailing comma of the
            // last id.
            sb2.Append("                newID())");

            sb1.Append("\r\n");
            sb1.Append("        from  ");
            sb1.Append("\r\n");
            sb1.Append("        (");
            sb1.Append("\r\n");
            sb1.Append(sb2.ToString());
            sb1.Append("\r\n");
            sb1.Append("        ) as b");

            sb.Append("\r\n");
            sb.Append("    from");
            sb.Append("\r\n");
            sb.Append("    (");
            sb.Append("\r\n");
            sb.Append(sb1.ToString());
            sb.Append("\r\n");
            sb.Append("    ) as a");
            sb.Append("\r\n");
            sb.Append("    group by cavCashflowID");

            // Dropped and recreated so the column list follows the current CashflowAttributes
            // rows.
            this.ExecSQL("if exists(select * from sysObjects where name='vwAllCashflowAttributes') \r\n   drop view [drabetro sequel].vwAllCashflowAttributes");
            this.ExecSQL(sb.ToString());


        }
        /// <summary>
        /// Same construction again, over organisation topic values, grouped per organisation.
        /// </summary>
        public void CreateOrganisationAttributesView()
        {

            var sb = new StringBuilder();
            sb.Append("CREATE VIEW [drabetro sequel].vwAllOrganisationAttributes AS ");
            sb.Append("\r\n");
            sb.Append("    SELECT      oaOrgID");
            sb.Append("\r\n");
            var sb1 = new StringBuilder();
            sb1.Append("      select      oaOrgID");
            sb1.Append("\r\n");
            var sb2 = new StringBuilder();
            sb2.Append("        select      oaOrgID, oaValue, oaTopicID");
            sb2.Append("\r\n");
            sb2.Append("        from        [drabetro sequel].OrganisationAdvanced with (tablockx)");
            sb2.Append("\r\n");
            sb2.Append("        where       oaTopicID in (");

            // Topics with atType 0 are left out.
            string sql = "Select     convert(varchar(40),atID), atDisplay \r\nfrom       [drabetro sequel].AdvancedTopics with (tablockx) \r\nwhere      atType <> 0\r\norder by   atParentOrder DESC";
            var dt = this.GetDataTable(sql);
            foreach (DataRow row in dt.Rows)
            {
                string guidValue = Conversions.ToString(row[0]);
                string name = Conversions.ToString(row[1]).Replace("]", "]]");
                sb.Append(",");
                sb.Append("\r\n");
                sb.Append("            min([");
                sb.Append(name);
                sb.Append("]) as [");
                sb.Append(name);
                sb.Append("]");

                sb2.Append("\r\n");
                sb2.Append("'");
                sb2.Append(guidValue);
                sb2.Append("',");

                sb1.Append(",");
                sb1.Append("\r\n");
                sb1.Append("                case when oaTopicID='");
                sb1.Append(guidValue);
                sb1.Append("' then oaValue end as [");
                sb1.Append(name);
                sb1.Append("]");
            }

            sb2.Append("\r\n");
            sb2.Append("                newID())");

            sb1.Append("\r\n");
            sb1.Append("        from  ");
            sb1.Append("\r\n");
            sb1.Append("        (");
            sb1.Append("\r\n");
            sb1.Append(sb2.ToString());
            sb1.Append("\r\n");
            sb1.Append("        ) as b");

            sb.Append("\r\n");
            sb.Append("    from");
            sb.Append("\r\n");
            sb.Append("    (");
            sb.Append("\r\n");
            sb.Append(sb1.ToString());
            sb.Append("\r\n");
            sb.Append("    ) as a");
            sb.Append("\r\n");
            sb.Append("    group by oaOrgID");
            sb.Append("\r\n");

            // Dropped and recreated so the columns follow the current AdvancedTopics rows.
            this.ExecSQL("if exists(select * from sysObjects where name='vwAllOrganisationAttributes') \r\n   drop view [drabetro sequel].vwAllOrganisationAttributes");
            this.ExecSQL(sb.ToString());


        }
        /// <summary>
        /// Same construction again, over property attribute values, grouped per property.
        /// </summary>
        public void CreatePropertyAttributesView()
        {

            var sb = new StringBuilder();
            sb.Append("CREATE VIEW [drabetro sequel].vwAllPropertyAttributes AS ");
            sb.Append("\r\n");
            sb.Append("    SELECT      prdPropertyID");
            sb.Append("\r\n");
            var sb1 = new StringBuilder();
            sb1.Append("      select      prdPropertyID");
            sb1.Append("\r\n");
            var sb2 = new StringBuilder();
            sb2.Append("        select      prdPropertyID, prdValue, prdAttributeID");
            sb2.Append("\r\n");
            sb2.Append("        from        [drabetro sequel].PropertyDetails with (tablockx)");
            sb2.Append("\r\n");
            sb2.Append("        where       prdAttributeID in (");

            // Attributes with paType 0 are left out.
            string sql = "Select     convert(varchar(40),paID), paDisplay \r\nfrom       [drabetro sequel].PropertyAttributes with (tablockx) \r\nwhere      paType <> 0\r\norder by   paParentOrder DESC";
            var dt = this.GetDataTable(sql);
            foreach (DataRow row in dt.Rows)
            {
                string guidValue = Conversions.ToString(row[0]);
                string name = Conversions.ToString(row[1]).Replace("]", "]]");
                sb.Append(",");
                sb.Append("\r\n");
                sb.Append("            min([");
                sb.Append(name);
                sb.Append("]) as [");
                sb.Append(name);
                sb.Append("]");

                sb2.Append("\r\n");
                sb2.Append("'");
                sb2.Append(guidValue);
                sb2.Append("',");

                sb1.Append(",");
                sb1.Append("\r\n");
                sb1.Append("                case when prdAttributeID='");
                sb1.Append(guidValue);
                sb1.Append("' then prdValue end as [");
                sb1.Append(name);
                sb1.Append("]");
            }

            sb2.Append("\r\n");
            sb2.Append("                newID())");

            sb1.Append("\r\n");
            sb1.Append("        from  ");
            sb1.Append("\r\n");
            sb1.Append("        (");
            sb1.Append("\r\n");
            sb1.Append(sb2.ToString());
            sb1.Append("\r\n");
            sb1.Append("        ) as b");

            sb.Append("\r\n");
            sb.Append("    from");
            sb.Append("\r\n");
            sb.Append("    (");
            sb.Append("\r\n");
            sb.Append(sb1.ToString());
            sb.Append("\r\n");
            sb.Append("    ) as a");
            sb.Append("\r\n");
            sb.Append("    group by prdPropertyID");
            sb.Append("\r\n");

            // Dropped and recreated so the columns follow the current PropertyAttributes rows.
            this.ExecSQL("if exists(select * from sysObjects where name='vwAllPropertyAttributes') \r\n   drop view [drabetro sequel].vwAllPropertyAttributes");
            this.ExecSQL(sb.ToString());


        }
        /// <summary>
        /// Creates the cashflow attribute definition table and its value table, then links the
        /// values to both the definitions and ProjectCashflows. The tables are created before the
        /// foreign keys, which need them to exist.
        /// </summary>
        private void CreateAttributeTables()
        {
            var sb = new StringBuilder();
            try
            {

                sb = new StringBuilder();
                sb.Append(" CREATE TABLE [drabetro sequel].CashflowAttributes ( ");
                // caID takes a new GUID by default, so rows can be inserted without supplying a
                // key.
                sb.Append(" caID uniqueidentifier ROWGUIDCOL  NOT NULL CONSTRAINT DF__CashflowAt__caID__29247F00  DEFAULT (newid()), ");
                sb.Append(" caParentID uniqueidentifier NULL, ");
                sb.Append(" caDisplay nvarchar(50) COLLATE Latin1_General_CI_AS NOT NULL, ");
                sb.Append(" caType tinyint NULL CONSTRAINT DF_CashflowAttributes_caDataType  DEFAULT (0), ");
                sb.Append(" caMin sql_variant NULL, ");
                sb.Append(" caMax sql_variant NULL, ");
                sb.Append(" caAllowNull bit NULL CONSTRAINT DF_CashflowAttributes_caAllowNull  DEFAULT (1), ");
                sb.Append(" caNotes varchar(500) COLLATE Latin1_General_CI_AS NULL, ");
                sb.Append(" caOrder int NULL, ");
                sb.Append(" caAppColName nvarchar(50) NULL, ");
                sb.Append(" caParentOrder int NULL, ");
                sb.Append(" CONSTRAINT PK_CashflowAttributes_caID PRIMARY KEY CLUSTERED  ");
                sb.Append("  ( ");
                sb.Append("      caID ASC ");
                sb.Append("  ) ");
                sb.Append(" )  ");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append("CREATE TABLE [drabetro sequel].[CashflowAttributeValues]( ");
                sb.Append("  [cavID] [uniqueidentifier] ROWGUIDCOL  NOT NULL DEFAULT (newid()), ");
                sb.Append("  [cavCashflowID] [uniqueidentifier] NOT NULL, ");
                sb.Append("  [cavAttributeID] [uniqueidentifier] NOT NULL, ");
                // sql_variant lets one column hold values of any attribute type.
                sb.Append("  [cavValue] [sql_variant] NOT NULL, ");
                sb.Append("  CONSTRAINT [PK_CashflowAttributeValues_cavID] PRIMARY KEY CLUSTERED  ");
                sb.Append("  ( ");
                sb.Append("  \t[cavID] ASC ");
                sb.Append("  )");
                sb.Append(")");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                // WITH CHECK validates existing rows when adding the key; the following CHECK
                // CONSTRAINT statement makes sure it is enabled.
                sb.Append(" ALTER TABLE [drabetro sequel].[CashflowAttributeValues]  WITH CHECK ADD  CONSTRAINT [FK_CashflowAttributeValues_CashflowAttributes] FOREIGN KEY([cavAttributeID]) ");
                sb.Append(" REFERENCES [drabetro sequel].[CashflowAttributes] ([caID]) ");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ALTER TABLE [drabetro sequel].[CashflowAttributeValues] CHECK CONSTRAINT [FK_CashflowAttributeValues_CashflowAttributes] ");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                // The second foreign key ties each value to an existing cashflow, so
                // ProjectCashflows must already exist.
                sb.Append(" ALTER TABLE [drabetro sequel].[CashflowAttributeValues]  WITH CHECK ADD  CONSTRAINT [FK_CashflowAttributeValues_ProjectCashflows] FOREIGN KEY([cavCashflowID]) ");
                sb.Append(" REFERENCES [drabetro sequel].[ProjectCashflows] ([pcfID]) ");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }

                sb = new StringBuilder();
                sb.Append(" ALTER TABLE [drabetro sequel].[CashflowAttributeValues] CHECK CONSTRAINT [FK_CashflowAttributeValues_ProjectCashflows] ");
                try
                {
                    ExecSQL(sb.ToString());
                }
                catch (Exception ex)
                {
                    SetProjectError(ex);
                    var err = ex;
                    ClearProjectError();
                }
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                ClearProjectError();
            }
            finally
            {
                sb = default;
            }
        }
        /// <summary>
        /// Creates the per-user settings table read by GetUserEntry and written by SetUserEntry.
        /// </summary>
        private void CreateUserPreferencesTable()
        {
            var sb = new StringBuilder();
            sb.Append("Create table [drabetro sequel].UserPreferences\r\n");
            sb.Append("(\r\n");
            sb.Append("\tupID\t\tuniqueidentifier not null \r\n");
            sb.Append("\t\t\t\tconstraint df_UserPreferences_upID default (newid()),\r\n");
            sb.Append("\tupUserID\tuniqueidentifier not null,\r\n");
            sb.Append("\tupSetting\tnvarchar(50) not null,\r\n");
            sb.Append("\tupValue\t\tsql_variant not null,\r\n");
            // The primary key on upID is nonclustered so the clustered index can be the unique one
            // on setting and user below.
            sb.Append("\tconstraint\tpk_UserPreferences primary key nonclustered \r\n");
            sb.Append("\t(\r\n");
            sb.Append("            upID asc\r\n");
            sb.Append("\t) \r\n");
            sb.Append(")\r\n");
            sb.Append("\r\n");
            // The unique index allows only one row per setting per user, so SetUserEntry must
            // update an existing row instead of inserting a second.
            sb.Append("Create unique clustered index ix_UserPreferences \r\n");
            sb.Append("on [drabetro sequel].UserPreferences \r\n");
            sb.Append("(\r\n");
            sb.Append("\tupSetting\tasc,\r\n");
            sb.Append("  upUserID    asc\r\n");
            sb.Append(")");

            try
            {
                ExecSQL(sb.ToString());
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                ClearProjectError();
            }
            finally
            {
                sb = default;
            }
        }
        #endregion
        #region Maintenance

        public static void FlushMemory()
        {
            try
            {
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                ClearProjectError();
            }
        }

        private void RunDatabaseSetup()
        {
        }

        public void EndLogging()
        {

            isLogging = false;
        }

        /// <summary>
        /// Fills a new DataSet with every result set the SQL returns, or returns null after logging
        /// if anything fails.
        /// </summary>
        public DataSet GetDataSet(string sSQL)
        {
            DataSet ds;

            try
            {
                // The SqlConnection is used only for its connection string; the adapter opens and
                // closes its own connection during Fill.
                SqlConnection cn = new System.Data.SqlClient.SqlConnection(ConnectionString());
                var cmd = new SqlDataAdapter(sSQL, cn.ConnectionString);
                ds = new DataSet();
                cmd.Fill(ds);

                return ds;
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                ClearProjectError();
            }
            finally
            {
                // Clearing the local in finally does not affect the DataSet already handed back by
                // the return.
                ds = null;
            }


            return null;
        }

        /// <summary>
        /// Runs a query and returns the first result set as a DataTable, or null on failure. Most
        /// other read helpers in the class go through here.
        /// </summary>
        public DataTable GetDataTable(string sSQL)
        {
            DataTable dt;

            try
            {
                SqlConnection cn = new SqlConnection(ConnectionString());
                var cmd = new SqlDataAdapter(sSQL, cn.ConnectionString);
                // Some sql must be run on the server such as xp_cmdshell
                // note that it can take more than 30 seconds.
                dt = new DataTable();
                // A CommandTimeout of 0 removes the time limit, so a long-running query is never
                // cancelled by the client.
                cmd.SelectCommand.CommandTimeout = 0;// !WARNING If a database connection (server) goes down this line will hang indefinately!
                cmd.Fill(dt);
                return dt;
            }
            catch (InvalidOperationException ex)
            {
                // An InvalidOperationException is neither logged nor stored in ConnectionError;
                // the method just returns null.
                SetProjectError(ex);
                var err = ex;
                ClearProjectError();
            }   // Funny one but not being able to talk to a database is not a program error
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                // Other failures keep their message in ConnectionError for the caller and are
                // logged.
                ConnectionError = err.Message;
                WriteToErrorLog(err);
                ClearProjectError();
            }
            finally
            {
                dt = null;
            }
            return null;
        }

        /// <summary>
        /// Returns the first row of the query's result, or null when the query fails or returns no
        /// rows, so callers cannot tell those two cases apart.
        /// </summary>
        public DataRow GetDataRow(string sSQL)
        {
            DataRow row = default;
            DataTable dt;
            try
            {
                dt = GetDataTable(sSQL);
                if (dt == null)
                {
                    return null;
                }

                if (dt.Rows.Count == 0)
                {
                    return null;
                }

                // The row stays attached to its table, so its other columns and Table.Columns
                // remain usable after return.
                row = dt.Rows[0];
                return row;
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                ClearProjectError();
            }
            finally
            {
                dt = null;
            }
            return row;
        }
        /// <summary>
        /// Returns -1 if SQL fails.
        /// </summary>
        /// <param name="sSQL"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public int GetDataInt(string sSQL)
        {
            // A null row makes dr[0] throw, and a non-numeric value fails the conversion; both end
            // in the catch and give -1.
            DataRow dr;
            int iRetval;
            try
            {
                dr = GetDataRow(sSQL);
                // ToInteger follows the VB conversion rules, so a decimal value is rounded rather
                // than truncated.
                iRetval = Conversions.ToInteger(dr[0]);
                return iRetval;
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;

                iRetval = -1;
                ClearProjectError();
            }
            finally
            {
                dr = null;
            }
            return iRetval;
        }

        /// <summary>
        /// Indexes the result rows by the Guid in their first column; returns null when the query
        /// fails.
        /// </summary>
        public Hashtable GetHashTable(string sSQL)
        {
            DataTable dt;

            DataRow dr;
            var hash = new Hashtable();
            Guid rowid;
            try
            {
                dt = GetDataTable(sSQL);
                if (dt == null)
                {
                    return null;
                }
                hash = new Hashtable();
                foreach (DataRow currentRow in dt.Rows)
                {
                    dr = currentRow;
                    var firstValue = dr[0];
                    // A row value for SQL NULL is DBNull rather than null, so the cast throws for
                    // it; the catch then logs and the whole call returns null.
                    rowid = firstValue == null ? default(Guid) : (Guid)firstValue;
                    // A repeated Guid overwrites the earlier entry, so only the last row with that
                    // key is kept.
                    hash[rowid] = dr;
                }
                return hash;
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                ClearProjectError();
            }
            finally
            {
                dt = null;
                // The return value was already taken before finally runs, so clearing the local
                // here does not empty the table handed to the caller.
                hash = null;
                dr = null;
                rowid = default;
            }
            return null;
        }
        #endregion
        #region Execution

        /// <summary>
        /// Runs one statement (or batch) on a new connection inside its own transaction, committing
        /// on success and rolling back on failure. Returns false when the connection or transaction
        /// cannot be started.
        /// </summary>
        public bool ExecSQL(string sSQL)
        {
            bool functionReturnValue;
            try
            {
                var cmd = new SqlCommand();
                cmd.Connection = new SqlConnection(ConnectionString());
                cmd.Connection.Open();
                System.Data.SqlClient.SqlTransaction trans;
                // The transaction makes a multi-statement batch all-or-nothing: a failure rolls
                // back anything the batch had already done.
                trans = cmd.Connection.BeginTransaction();
                cmd.Transaction = trans;
                cmd.CommandText = sSQL;
                try
                {
                    cmd.ExecuteNonQuery();
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    // An execution failure is logged and rolled back here and does not reach the
                    // outer catch.
                    SetProjectError(ex);
                    var err = ex;
                    WriteToErrorLog(err);
                    trans.Rollback();
                    trans = null;
                    cmd.Connection.Close();
                    cmd = null;
                    ClearProjectError();
                }
                finally
                {
                    trans = null;
                    // The finally closes the connection on both paths, also after the catch has
                    // closed it.
                    cmd.Connection.Close();
                    cmd = null;
                }
                functionReturnValue = true;
            }
            catch (Exception ex)
            {
                // Reached when opening the connection or beginning the transaction fails; the
                // caller gets false.
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                functionReturnValue = false;
                ClearProjectError();
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Runs a stored procedure with positional arguments and returns its integer return value,
        /// or -1 when that value cannot be read.
        /// </summary>
        public int ExecCmd(string StoredProcName, ref Collection ProcArgs)
        {
            int retval;
            var cmd = new SqlCommand();
            cmd.CommandText = StoredProcName;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = new SqlConnection(ConnectionString());
            // The connection is opened outside any try, so a connection failure propagates to the
            // caller instead of returning -1.
            cmd.Connection.Open();
            // Load up the column fields
            SqlCommandBuilder.DeriveParameters(cmd);
            var c = cmd.Parameters;

            // The following line is because everything below is one-based
            int i = 0;
            // The VB Collection is 1-based, so ProcArgs[1] fills c[1], the first declared
            // parameter. ProcArgs must list the arguments in declared order and no more of them
            // than the procedure has.
            int lCount = ProcArgs.Count;
            for (i = 1; i <= lCount; i++)
            {
                if (ProcArgs[i] == null)
                {
                    c[i].Value = DBNull.Value;
                }
                else if (Operators.CompareString(ProcArgs[i].GetType().Name, "DateTime", false) == 0) // Format date ever so slightly
                {
                    object dateArg = RuntimeHelpers.GetObjectValue(ProcArgs[i]);
                    c[i].Value = SafeSqlDate(ref dateArg);
                }
                else
                {
                    c[i].Value = ProcArgs[i];
                }
            }


            try
            {
                // An execution error is logged, and the return value is still read below.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                ClearProjectError();
            }

            // Output params come back in sequence 1, 2, 3, ... (starting after 'ReturnValue')
            try
            {
                // Parameter 0 is the procedure's RETURN value.
                retval = Conversions.ToInteger(c[0].Value);
                return retval;
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                // A return value that cannot be converted, such as DBNull after a failed
                // execution, gives -1.
                retval = Conversions.ToInteger("-1");
                ClearProjectError();
            }
            finally
            {
                c = null;
                cmd.Connection.Close();
                cmd = null;
            }

            return retval;

        }
        /// <summary>
        /// Returns null if the command fails.
        /// </summary>
        /// <param name="StoredProcName"></param>
        /// <param name="ProcArgs"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public fcRowGuid ExecCmdGuid(string StoredProcName, ref Collection ProcArgs)
        {
            // Runs a stored procedure and returns the Guid in the first column of its first result
            // row, wrapped in fcRowGuid, or null on failure.
            fcRowGuid retval;
            int n;
            var cmd = new SqlCommand();
            cmd.CommandText = StoredProcName;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = new SqlConnection(ConnectionString());
            // As in ExecCmd, a connection failure here is not caught and reaches the caller.
            cmd.Connection.Open();
            // Load up the column fields
            SqlCommandBuilder.DeriveParameters(cmd);
            var c = cmd.Parameters;

            // The following line is because everything below is one-based
            n = 0;
            int lCount = ProcArgs.Count;
            // Arguments are bound exactly as in ExecCmd, starting at parameter 1 after the return
            // value.
            for (n = 1; n <= lCount; n++)
            {
                if (ProcArgs[n] == null)
                {
                    c[n].Value = DBNull.Value;
                }
                else if (Operators.CompareString(ProcArgs[n].GetType().Name, "DateTime", false) == 0) // Format date ever so slightly
                {
                    object dateArg = RuntimeHelpers.GetObjectValue(ProcArgs[n]);
                    c[n].Value = SafeSqlDate(ref dateArg);
                }
                else
                {
                    c[n].Value = ProcArgs[n];
                }
            }


            try
            {

                var reader = cmd.ExecuteReader();
                // When there is no row, Read returns false and GetGuid throws; the catch then logs
                // and null is returned.
                reader.Read();
                retval = new fcRowGuid(reader.GetGuid(0));
                return retval;

            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                ClearProjectError();
            }
            finally
            {
                c = null;
                cmd.Connection.Close();
                cmd = null;
            }

            return null;

        }

        /// <summary>
        /// Builds and runs one INSERT from a Hashtable of column name to value, using SafeSqlValue
        /// for the literals and QuoteSqlName for the names.
        /// </summary>
        public void InsertDataGuid(string TableName, Hashtable values)
        {
            var sb = new StringBuilder();
            var sb1 = new StringBuilder();
            var sb2 = new StringBuilder();
            string name;
            var value = default(object);
            sb = new StringBuilder();
            sb1 = new StringBuilder();
            sb2 = new StringBuilder();
            try
            {
                // Hashtable order is not defined, but names and values are appended in the same
                // loop, so each value stays in line with its column.
                foreach (var key in values.Keys)
                {
                    name = Conversions.ToString(key);
                    sb1.Append("," + QuoteSqlName(name));


                    // The value is looked up by the text form of the key, which finds it only when
                    // the keys are strings.
                    value = values[name];
                    sb2.Append("," + SafeSqlValue(RuntimeHelpers.GetObjectValue(value)));
                }
                // Each part began with a comma, so the first character is removed. An empty table
                // makes Remove throw, which is logged, and nothing is inserted.
                sb1.Remove(0, 1);
                sb2.Remove(0, 1);
                // The table is always taken from the update account's schema.
                sb.Append("INSERT [" + Conversions.ToString(Declarations.sqlUpdateUserName) + "]." + QuoteSqlName(TableName) + "\r\n(");
                sb.Append((sb1));
                sb.Append(")\r\nVALUES\r\n(");
                sb.Append((sb2));
                sb.Append(")");
                ExecSQL(sb.ToString());

            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                ClearProjectError();
            }
            finally
            {
                sb = default;
                sb2 = default;
                sb1 = default;
                name = default;
                value = default;
            }
        }
        /// <summary>
        /// Update the nominated row.
        /// You must Null out fields you dont want to update.
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="values"> key=[field name] by value=values</param>
        /// <param name="Where"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool UpdateData(string TableName, Hashtable values, string Where)
        {
            // Builds UPDATE ... SET for every pair in the Hashtable and appends Where as raw SQL;
            // returns ExecSQL's result.
            bool functionReturnValue = default;
            int n;
            var sb = new StringBuilder();
            string name;
            var value = default(object);
            try
            {
                sb.Append("UPDATE [" + Conversions.ToString(Declarations.sqlUpdateUserName) + "]." + QuoteSqlName(TableName) + " SET");
                // n marks the end of "SET"; every later pair is appended after a comma, which is
                // removed below.
                n = sb.Length;
                foreach (var key in values.Keys)
                {
                    name = Conversions.ToString(key);
                    value = values[name];
                    // Each value is turned into a SQL literal before appending; a null value
                    // becomes the text null, which sets that column to NULL.
                    value = SafeSqlValue(RuntimeHelpers.GetObjectValue(value));
                    sb.Append(("," + "\r\n\t") + QuoteSqlName(name) + "=" + Conversions.ToString(value));
                }
                // With no pairs nothing is sent to the server and the call counts as success.
                if (sb.Length == n)
                {
                    return true;
                }

                // Removes the first comma at position n; for a table T with one pair a=1 the text
                // goes from "UPDATE [...].[T] SET,\r\n\t[a]=1" to "UPDATE [...].[T]
                // SET\r\n\t[a]=1".
                sb.Remove(n, 1);
                // Where is used as given, so the caller must pass valid SQL with any literals
                // already made safe.
                sb.Append(("\r\nWHERE " + Where));
                functionReturnValue = ExecSQL(sb.ToString());
                return functionReturnValue;
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                ClearProjectError();
            }
            finally
            {
                sb = default;
                name = default;
                value = default;

                n = default;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Writes a DataRow back to its table: auto-increment or unique columns form the WHERE
        /// clause and all other non-null columns are set.
        /// </summary>
        public bool UpdateData(DataRow Row)
        {
            bool functionReturnValue = default;
            var values = new Hashtable();
            string where = "";
            try
            {
                foreach (DataColumn col in Row.Table.Columns)
                {
                    // Key columns are never put in the SET list; every key column joins the WHERE
                    // clause with AND.
                    if (col.AutoIncrement | col.Unique)
                    {
                        where = where + " AND " + QuoteSqlName(col.ColumnName) + "=" + SafeSqlValue(RuntimeHelpers.GetObjectValue(Row[col]));
                    }
                    else if (!(Row.IsNull(col)))
                    {
                        // Null columns are skipped, so they keep their current database value
                        // instead of being cleared.
                        values.Add(col.ColumnName, RuntimeHelpers.GetObjectValue(Row[col]));
                    }
                }
                // Substring(5) drops the leading " AND ", which is exactly five characters.
                if (where.Length > 0)
                {
                    where = (where.Substring(5));
                }
                else
                {
                    // Assume first column is ID
                    where = QuoteSqlName(Row.Table.Columns[0].ColumnName) + "=" + SafeSqlValue(RuntimeHelpers.GetObjectValue(Row[0]));
                }
                // The DataTable's TableName is used as the database table name, so it must match
                // the table in the update account's schema.
                functionReturnValue = UpdateData(Row.Table.TableName, values, where);
                return functionReturnValue;
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                ClearProjectError();
            }
            finally
            {
                values = null;
                where = null;
            }
            return functionReturnValue;
        }
        #endregion
        #region WriteToErrorLog
        /// <summary>
        /// Writes a separator, the current time, the description and the current call stack to the
        /// trace listeners, flushing them so the entry survives a crash.
        /// </summary>
        public static void WriteToErrorLog(string ErrDesc)
        {

            {
                Trace.WriteLine("---------------------------\r\n" + Conversions.ToString(DateAndTime.Now) + "\r\n" + ErrDesc);
                Trace.WriteLine(Environment.StackTrace);
                Trace.Flush();
                // The indexer on mainWindow receives the notice at slot 1; nothing is shown when
                // no main window has been registered.
                if (mainWindow is object)
                    mainWindow[1] = "An error has occurred - click here for details.";
            }
        }

        /// <summary>
        /// Exceptions create problems because the code following on within the same process continues and may even
        /// cause the database to be backed up overwriting the key failure entry.
        /// Use this function when you detect an exception
        /// </summary>
        /// <param name="ex"></param>
        /// <remarks></remarks>
        public static void WriteToErrorLog(Exception ex)
        {
            // Disposed-object errors are recognised by the start of the exception text and not
            // logged at all.
            if (ex.ToString().StartsWith("System.ObjectDisposedException"))
                return;
            {
                // Unlike the string overload, this traces the exception's own stack trace rather
                // than the current one.
                Trace.WriteLine("---------------------------\r\n" + Conversions.ToString(DateAndTime.Now) + "\r\n" + ex.Message);
                Trace.WriteLine(ex.StackTrace);
                Trace.Flush();
                if (mainWindow is object)
                    mainWindow[1] = "An error has occurred - click here for details.";
            }
        }

        #endregion
        #region SafeSQLStrings
        /// <summary>
        /// Turns a .NET value into SQL literal text. Checks run in a fixed order (null, bool,
        /// numbers, dates, byte arrays, Guids, DBNull, then quoted text), so the first matching
        /// rule wins.
        /// </summary>
        public static string SafeSqlValue(object value)
        {
            try
            {
                // Null becomes unquoted null, so an UPDATE built with it clears the column.
                if (value == null)
                    return "null";
                // Booleans are written as 1 or 0 to fit bit columns.
                if (value is bool)
                    return (Conversions.ToString(Interaction.IIf(Conversions.ToBoolean(value), 1, 0)));
                if (value is double ||
                    value is float ||
                    value is decimal ||
                    value is byte ||
                    value is sbyte ||
                    value is ushort ||
                    value is short ||
                    value is uint ||
                    value is int ||
                    value is ulong ||
                    value is long)
                {
                    {
                        // Every numeric type passes through double and is printed with the
                        // invariant culture, so the decimal separator is always '.' whatever the
                        // user's locale.
                        var dValue = Conversions.ToDouble(value);
                        if (double.IsNaN(dValue))
                            return ("null");
                        return (dValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                // Information.IsDate also accepts strings that parse as dates, so such strings are
                // written in SafeSqlDate's format rather than quoted as given.
                if (Information.IsDate(RuntimeHelpers.GetObjectValue(value)))
                    return (SafeSqlDate(ref value));

                // Byte arrays that do not already carry the 'BZ' signature are compressed
                // so that the SQL contains fewer characters.
                if (value is System.Array)
                {
                    var aBuff = (System.Array)value;
                    var oRetval = new System.Text.StringBuilder(2 + (aBuff.Length * 2));
                    bool bCompress;
                    // Arrays longer than 9 bytes whose first two bytes are not 'B','Z' are
                    // compressed; shorter arrays and arrays already starting with that signature
                    // go out as they are.
                    if ((aBuff.Length > 9) && ((byte)aBuff.GetValue(0) != ((byte)'B') || ((byte)aBuff.GetValue(1) != (byte)'Z')))
                        bCompress = true;
                    else
                        bCompress = false;
                    if (bCompress)
                        aBuff = Compress((byte[])aBuff);
                    oRetval.Append("0x");
                    char[] hex = "0123456789ABCDEF".ToCharArray();
                    foreach (byte b in aBuff)
                    {
                        // Each byte becomes two hex digits: 171 gives hex[10] and hex[11], "AB";
                        // 10 gives "0A". The whole array is one 0x... binary literal.
                        oRetval.Append(Conversions.ToString(hex[b / 16]) + Conversions.ToString(hex[b % 16]));
                    }
                    return (oRetval.ToString());
                }
                // Guids are written through fcRowGuid's ToString.
                if (value is Guid)
                    return (new fcRowGuid(RuntimeHelpers.GetObjectValue(value)).ToString());
                if (value is fcRowGuid)
                    return (((fcRowGuid)value).ToString());
                // DBNull becomes NULL, the same as a null reference.
                if (Information.IsDBNull(RuntimeHelpers.GetObjectValue(value)))
                    return ("NULL");
                // Anything else is written as quoted text with apostrophes doubled, so it's
                // becomes 'it''s'.
                return ("'" + SafeSqlString(RuntimeHelpers.GetObjectValue(value)) + "'");
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                ClearProjectError();
                // A value that fails to convert is logged and written as null rather than stopping
                // the caller.
                return ("null");
            }
        }

        public static string SafeSqlString(object s)
        {
            string retval;

            // Doubling each apostrophe keeps the text inside one quoted SQL string; the caller
            // adds the surrounding quotes.
            retval = Strings.Replace(Conversions.ToString(s), "'", "''");
            return retval;
        }

        private static string QuoteSqlName(string name)
        {
            // Wraps a name in brackets and doubles any ']' inside it, so "a]b" becomes [a]]b];
            // null is treated as an empty name.
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// The date format is very sensitive. We should not use formats like 'dd/MM/yyyy'
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public static string SafeSqlDate(ref object d)
        {
            // Writes a date as a quoted year/month/day literal, with the time added only when the
            // hour or minute is set; DBNull and DateTime.MinValue become null.
            System.DateTime xd = Conversions.ToDate(d);
            try
            {
                if (Information.IsDBNull(d))
                    return ("null");
                else if (DateTime.Compare(Conversions.ToDate(d), DateTime.MinValue) > 0)
                {
                    xd = Conversions.ToDate(d);
                    // A time with a nonzero hour or minute is kept, for example '2001/02/03
                    // 14:30:00'; otherwise only the date part is written.
                    if ((xd.Minute > 0) | (xd.Hour > 0))
                    {
                        return ("'" + Strings.Format(xd, "yyyy/MM/dd HH:mm:ss") + "'");
                    }

                    return ("'" + Strings.Format(xd, "yyyy/MM/dd") + "'");
                }

                // Dates at or before DateTime.MinValue are treated as empty and written as null.
                return ("null");
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                ClearProjectError();
                return ("null");
            }
        }
        #endregion
        #region Compress/Decompress

        /// <summary>
        /// Compresses data with BZip2; returns the input unchanged if compression does not shrink it.
        /// </summary>
        /// <param name="big"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public static byte[] Compress(byte[] big)
        {
            // Compresses a byte array with BZip2, or returns null for null or empty input or when
            // compression fails.
            if (big == null || big.Length == 0)
                return null;
            try
            {
                // BZIP2 : http://www.icsharpcode.net/OpenSource/SharpZipLib/default.aspx
                var memStream = new MemoryStream();
                // The output stream writes into memStream, which holds the compressed bytes
                // afterwards.
                var zipStream = new BZip2OutputStream(memStream);
                zipStream.Write(big, 0, big.Length);
                // Closing the BZip2 stream writes its final block; the bytes are only complete
                // after this, so ToArray must come after it.
                zipStream.Close();
                byte[] small = memStream.ToArray();
                // If we have not compressed anything do not actually
                // bother with the compression algorithm as it will only slow
                // down later decompression
                if (small.Length > big.Length)
                    return big;
                return small;
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);

                ClearProjectError();
                return null;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Encodes text as UTF-8 and compresses it; null or empty text gives null.
        /// </summary>
        public static byte[] CompressString(string text)
        {
            if (text == null || text.Length == 0)
                return null;
            try
            {
                byte[] big = Encoding.UTF8.GetBytes(text);
                return (Compress(big));
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                ClearProjectError();
                return null;
            }
        }

        /// <summary>
        /// Reverses CompressString: decompresses if needed and decodes as UTF-8. Null or empty data
        /// gives an empty string, and a failure gives null.
        /// </summary>
        public static string DecompressString(object field)
        {
            try
            {
                byte[] big = Decompress(field);
                if (big == null || big.Length == 0)
                    return ("");
                return (Encoding.UTF8.GetString(big));
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);

                ClearProjectError();
                return null;
            }
        }

        /// <summary>
        /// Decompresses BZip2 data; data without the BZip2 signature is returned unchanged.
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public static byte[] Decompress(object field)
        {
            if (Information.IsDBNull(field))
                return (null);
            // Decompressed data is read in 8192-byte pieces through this buffer.
            var data = new byte[8192];

            try
            {
                // bzip2 requires the code to have a bitwise input stream whereas gzip and zlib
                // do not, make sure you have a bitwise input stream module available before attepting
                // to compress or decompress data with bzip2
                //
                // 'BZip2InputStream & 'BZip2OutputStream require a stream object to construct so our byte arrays
                // will have to be turned into MemoryStream objects

                // BZIP2 : http://www.icsharpcode.net/OpenSource/SharpZipLib/default.aspx
                byte[] big;
                MemoryStream memStream;

                // The field must hold a byte array; anything else fails the cast, is logged and
                // gives null.
                big = (byte[])field;
                if (big.Length == 0)
                {
                    return null;
                }

                // Check for 'BZ' signature as got string from formatted -  SqlServer memo field
                // this will be a problem converting original DB memos to SqlServer
                memStream = new MemoryStream(big);
                int iCompressed;
                // Data is treated as compressed only when it is longer than 9 bytes and begins
                // with 'B', 'Z', 'h', the BZip2 stream header.
                if ((big.Length > 9) && ((byte)big.GetValue(0) ==((byte)'B')))
                    iCompressed = 1;
                else
                    iCompressed = 0;
                if ((iCompressed & (big[1] == (byte)'Z' ? 1 : 0) & (big[2] == (byte)'h' ? 1 : 0)) != 0)
                {
                    try
                    {
                        var zipStream = new BZip2InputStream(memStream);
                        var newMem = new MemoryStream();
                        int numRead;
                        while (true)
                        {
                            try
                            {
                                // A read error is treated as the end of the data, so whatever was
                                // decompressed so far is returned.
                                numRead = zipStream.Read(data, 0, data.Length);
                            }
                            catch (Exception ex)
                            {
                                SetProjectError(ex);
                                numRead = 0;
                                ClearProjectError();
                            }
                            if (numRead == 0)
                            {
                                break;
                            }

                            newMem.Write(data, 0, numRead);
                        }
                        return newMem.ToArray();
                    }
                    catch (Exception ex)
                    {
                        SetProjectError(ex);

                        ClearProjectError();
                        // Not compressed.
                        return big;
                    }
                }

                // Not compressed.
                return big;
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);

                ClearProjectError();
                return null;
            }
            finally
            {
                data = null;
            }
        }
        #endregion
        #region Encryption
        // Use this code to encrypt/decrypt a string or array of bytes.

        // Also be aware that the original string encrypts to a different
        // value every time it is encrypted. This is because the class
        // appends random stuff to the beginning of the string before
        // encryption.

        private static System.Security.Cryptography.RSACryptoServiceProvider _rsa = new System.Security.Cryptography.RSACryptoServiceProvider();

        /// <summary>
        /// A Base64 text that the block in RSA() turns into key XML for FromXmlString.
        /// </summary>
        private static string sleutel = "RSA_KEY_XML_BASE64_PLACEHOLDER";

        /// <summary>
        /// Returns the RSACryptoServiceProvider object used to encrypt and decrypt.
        /// </summary>
        /// <returns></returns>
        public static System.Security.Cryptography.RSACryptoServiceProvider RSA()
        {

            // Returns the shared _rsa provider used by Encrypt and Decrypt.
            if (_rsa is null)
            {
                var rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
                rsa.PersistKeyInCsp = true;

                {
                    var bytes = Convert.FromBase64String(sleutel);
                    var s = System.Text.Encoding.UTF8.GetString(bytes);
                    rsa.FromXmlString(s);
                }
            }
            return _rsa;
        }

        /// <summary>
        /// Encrypts a UTF-8 string with the shared RSA key and returns Base64. With PKCS#1 v1.5
        /// padding (the false argument) the input may be at most the key size in bytes less 11, and
        /// random padding makes each result different for the same input.
        /// </summary>
        public static string Encrypt(string input)
        {
            //Just a reminder that the same RSA object should always be used so that the key it's associated with
            //doesn't get lost
            byte[] b = System.Text.Encoding.UTF8.GetBytes(input);
            byte[] e = RSA().Encrypt(b, false);
            //You can see the encrypted string now. It's Base 64 encoded for an easy view
            return Convert.ToBase64String(e);
        }

        /// <summary>
        /// Reverses Encrypt, returning an empty string for null input or for data the current key
        /// cannot decrypt.
        /// </summary>
        public static string Decrypt(string input)
        {
            if (input is null)
            {
                return "";
            }

            //convert it to bytes
            byte[] b = Convert.FromBase64String(input);
            byte[] d;
            //use the rsa object to decrypt it from 'e'
            try
            {
                d = RSA().Decrypt(b, false);
            }
            catch
            {
                // 'Your password has been encrypted using a different security token.' > No big deal take a fresh one.
                // 'Bad Length' or invalid formatting > Its not encrypted! treat it as public.
                // 'Bad Data'/Data is wrong > Key mismatch.
                return string.Empty;
            }

            //Decode it from Base64
            return System.Text.Encoding.UTF8.GetString(d);
        }
        #endregion

        #region ini://
        /// <summary>
        /// Use this function to store parameters in the Windows Registry
        /// </summary>
        /// <param name="sString"></param>
        /// <param name="sValue"></param>
        /// <remarks>
        /// The registry is a database of registry keys arranged in a tree-like structure much
        /// like a hard drive's directory structure (but doesn't allow cross linking. There are
        /// two basic types of registry keys: subkeys (which are similar to folders) and values
        /// (which are similar to files). Subkeys may contain values, other subkeys, or both.
        /// </remarks>
        public static void SetRegEntry(string sKey, string sString, string sValue)
        {
            // Writes one string value under the current user's registry hive, creating the key if
            // needed; errors are logged, not thrown.
            RegistryKey k;
            try
            {
                // Names not starting with "Software" are placed under
                // Software\<supplier>\<program>\, so "Database" becomes Software\...\Database\.
                if (!(sKey.StartsWith("Software")))
                {
                    sKey = "Software\\" + Declarations.PROGRAM_SUPPLIER + "\\" + Declarations.PROGRAM_SHORTNAME + "\\" + sKey;
                }
                // Add a slash on the end if not present {NOT FOR uninstall package!}

                if (!(sKey.EndsWith("\\")))
                {
                    // The trailing backslash makes sKey + sString form one path in the existence
                    // test below.
                    sKey += "\\";
                }

                if (Microsoft.Win32.Registry.CurrentUser.GetValue(sKey + sString) is null)
                {
                    // Create new sub key name if doesn't exist
                    k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(sKey);
                    // CreateSubKey opens the key when it already exists, so this branch also works
                    // for existing keys.
                    k.SetValue(sString, sValue);
                }
                else
                {
                    k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sKey, true);   // READ / WRITE
                    k.SetValue(sString, sValue);
                }

            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                ClearProjectError();
            }
            finally
            {
                k = null;
            }
        }

        /// <summary>
        /// Use this function to extract values stored using SetRegEntry using the same parameters.
        /// NOTE: The keyname automatically has to identify a folder. The folder may be extended
        /// with the name of a further subfolder as long as it starts with a \.
        /// If it is not found the default is given.
        /// </summary>
        /// <param name="sValue"></param>
        /// <param name="sDefault"></param>
        /// <returns></returns>
        /// <remarks>
        /// The registry is a database of registry keys arranged in a tree-like structure much
        /// like a hard drive's directory structure (but doesn't allow cross linking. There are
        /// two basic types of registry keys: subkeys (which are similar to folders) and values
        /// (which are similar to files). Subkeys may contain values, other subkeys, or both.
        /// </remarks>
        public static string GetRegEntry(string sKey, string sValue, string sDefault = null)
        {
            // Reads a string value written by SetRegEntry, using the same key rules; a missing
            // key, missing value or empty value all give sDefault, and an error gives null.
            string retVal = null;
            RegistryKey k = null;

            try
            {
                if (!(sKey.StartsWith("Software")))
                {
                    sKey = "Software\\" + Declarations.PROGRAM_SUPPLIER + "\\" + Declarations.PROGRAM_SHORTNAME + "\\" + sKey;
                }
                // Add a slash on the end if not present {NOT FOR uninstall package!}

                if (!(sKey.EndsWith("\\")))
                {
                    sKey += "\\";
                }

                k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sKey, false);
                if (k is object)
                {
                    // A missing value comes back as null from GetValue and becomes the default
                    // below.
                    retVal = Conversions.ToString(k.GetValue(sValue));
                }
                else
                {
                    retVal = null;
                }
                // An empty string counts as missing, so a value cannot be stored as empty and read
                // back as empty when a default is given.
                if (retVal is null || retVal.Length == 0)
                {
                    return sDefault;
                }

                return retVal;
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);

                ClearProjectError();
            }
            finally
            {
                if (k is object)
                {
                    k = null;
                }
            }
            return null;
        }

        /// <summary>
        /// This is a better approach for storing parameters 'value' when
        /// working with .NET software as
        /// 1) Settings can be stored in the section above 'Microsoft', which avoids
        /// too much information going into the default profile
        /// 2) The files are written straight to disc which mitigates the risk of the
        /// registry being corrupted because of unsuccessful shutdown
        /// </summary>
        /// <param name="sString"></param>
        /// <param name="sDefault"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public static string GetFromUserStore(string sKey, string sString, string sDefault)
        {
            // Reads a setting saved by SaveToUserStore from the roaming isolated store; an empty
            // or never-written setting gives sDefault.
            StreamReader sr;
            string retval;

            // getISFSi is the file object that will store our text
            // We use it to create both our input stream reader
            // and output stream writer objects
            IsolatedStorageFileStream getISFSi;

            // The stream is opened with OpenOrCreate, so reading an unsaved setting creates an
            // empty file and the length check returns the default.
            getISFSi = GetUserStream(sKey, sString, false);
            if (getISFSi.Length == 0)
            {
                return sDefault;
            }

            // The whole file is read as one string; when the length check returns early, the
            // stream is left open.
            sr = new StreamReader(getISFSi);
            retval = sr.ReadToEnd();
            sr.Close();

            sr = null;
            getISFSi = null;

            return retval;
        }

        /// <summary>
        /// This is a better approach for storing parameters 'value' when
        /// working with .NET software as
        /// 1) Settings can be stored in the section above 'Microsoft', which avoids
        /// too much information going into the default profile
        /// 2) The files are written straight to disc which mitigates the risk of the
        /// registry being corrupted because of unsuccessful shutdown
        /// </summary>
        /// <param name="sKey">but also subdirectory...</param>
        /// <param name="sString"></param>
        /// <param name="sValue"></param>
        /// <remarks></remarks>
        /// <example>
        /// SaveToUserStore("System.Windows.Forms.Main_VisionBuilder", "Bounds", value)
        /// 
        /// SaveToUserStore("Idle", "Mouse", Now.ToString)
        ///  SaveToUserStore("Idle", "Keyboard", Now.ToString)
        /// </example>
        public static void SaveToUserStore(string sKey, string sString, string sValue)
        {
            StreamWriter sw;

            // FileMode.Create truncates any earlier content, so the file holds only the new value.
            sw = new StreamWriter(GetUserStream(sKey, sString, true));
            sw.Write(sValue);
            sw.Close();

            sw = null;
        }

        /// <summary>
        /// Returns the roaming isolated store of the current user.
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        private static IsolatedStorageFile GetUserStore()
        {
            // User, assembly and roaming scope: each Windows user gets a separate store that can
            // follow the roaming profile, shared by every caller of this assembly.
            return IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly | IsolatedStorageScope.Roaming,
                null, null);
        }
        private static IsolatedStorageFileStream GetUserStream(string sKey, string sString, bool forWriting)
        {
            // Folder(s) - - - - - - - FileName - - - - - - - - - - -    Mode - - - -     File Store      -

            // The store makes no folders itself, so the setting's folders are made first.
            IsolatedStorageFile store = GetUserStore();
            // The store does not create missing folders when opening a file, so the folder for
            // sKey (which may hold backslashes for nested folders) is created first; each setting
            // is a file named sString inside it.
            store.CreateDirectory("Lanmenia Development Services\\" + sKey);
            // Writing opens with Create, which truncates; reading opens with OpenOrCreate, which
            // leaves content intact.
            return new IsolatedStorageFileStream("Lanmenia Development Services\\" + sKey + "\\" + sString,
                (FileMode)Conversions.ToInteger(Interaction.IIf(forWriting, FileMode.Create, FileMode.OpenOrCreate)), store);
        }
        #endregion

        #region Safe
        /// <summary>
        /// Stores a setting for the current user
        /// </summary>
        /// <param name="sKey"></param>
        /// <param name="sString"></param>
        /// <param name="sValue"></param>
        /// <remarks></remarks>
        public void SetUserEntry(string sKey, string sString, string sValue)
        {
            // The setting name is appended to the key with a backslash, so ("Grid", "Width") is
            // stored as the single setting "Grid\Width".
            if (sString is object && sString.Length > 0)
                sKey = sKey + "\\" + sString;

            try
            {
                // Settings are kept per Declarations.UserID; the unique index on setting and user
                // allows at most one matching row.
                var row = GetDataRow(string.Format("Select upID from [drabetro sequel].UserPreferences where upUserID={0} and upSetting={1}",
                    SafeSqlValue(Declarations.UserID),
                    SafeSqlValue(sKey)));
                // A new setting is inserted only when a value is given; a null value for a setting
                // that does not exist does nothing.
                if (row is null && sValue is object)
                {
                    ExecSQL(string.Format("Insert [drabetro sequel].UserPreferences(upUserID,upSetting,upValue) values ({0},{1},{2})",
                        SafeSqlValue(Declarations.UserID),
                        SafeSqlValue(sKey),
                        SafeSqlValue(sValue)));
                }
                else if (row is object)
                {
                    // For an existing row, a null value deletes the setting and any other value
                    // replaces it.
                    if (sValue is null)
                        ExecSQL(string.Format("Delete [drabetro sequel].UserPreferences where upID={0}",
                            SafeSqlValue(RuntimeHelpers.GetObjectValue(row.ItemArray[0]))));
                    else
                        ExecSQL(string.Format("Update [drabetro sequel].UserPreferences set upValue={0} where upID={1}",
                            SafeSqlValue(sValue),
                            SafeSqlValue(RuntimeHelpers.GetObjectValue(row.ItemArray[0]))));

                    ExecSQL(string.Format("Update [drabetro sequel].UserPreferences set upValue={0} where upID={1}",
                        SafeSqlValue(sValue),
                        SafeSqlValue(RuntimeHelpers.GetObjectValue(row.ItemArray[0]))));
                }
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                ClearProjectError();
            }
            finally
            {
            }
        }
        /// <summary>
        /// Reads a setting for the current user
        /// </summary>
        /// <param name="sKey"></param>
        /// <param name="sValue"></param>
        /// <param name="sDefault"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public string GetUserEntry(string sKey, string sValue, string sDefault)
        {
            // Builds the same combined key as SetUserEntry so both address the same row.
            if (sValue is object && sValue.Length > 0)
                sKey = sKey + "\\" + sValue;


            try
            {
                var row = GetDataRow(string.Format("Select upValue from [drabetro sequel].UserPreferences where upUserID={0} and upSetting={1}",
                    SafeSqlValue(Declarations.UserID),
                    SafeSqlValue(sKey)));
                // No row, or a failed query, gives the default.
                if (row is null)
                    return sDefault;
                // upValue is sql_variant, so it is converted to its string form whatever type was
                // stored.
                return Conversions.ToString(row.ItemArray[0]);
            }
            catch (Exception ex)
            {
                SetProjectError(ex);
                var err = ex;
                WriteToErrorLog(err);
                ClearProjectError();
            }
            finally
            {
            }
            return null;
        }
        #endregion

        [System.Obsolete]
        public static DataAccess ReportDataSource()
        {

            // Always throws, so any remaining caller fails at once.
            throw new Exception("Dont use this function anymore");
        }

        //    nb:   now using commandbuilder to build my own stored procedures - save writing new ones in sql
        //    could reduce to just 3 stored procs (get, set, and report).
        public bool Open()
        {
            // Tests the current settings by opening a new connection; returns true when it reaches
            // the Open state and keeps the failure message in ConnectionError otherwise.
            bool functionReturnValue;
            try
            {
                var cn = new SqlConnection(ConnectionString());
                cn.Open();
                // A successful open clears any earlier connection error.
                ConnectionError = null;
                if ((cn.State == ConnectionState.Open))
                {
                    functionReturnValue = true;
                    return functionReturnValue;
                }

                functionReturnValue = false;
            }
            catch (Exception Ex)
            {
                SetProjectError(Ex);
                var keyError = Ex;
                // The message is kept so the caller can show why the server could not be reached.
                ConnectionError = keyError.Message;
                functionReturnValue = false;
                ClearProjectError();
            }

            return functionReturnValue;
        }
    }
}
#pragma warning restore 0162

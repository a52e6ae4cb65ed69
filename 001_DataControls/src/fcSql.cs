/*
 * Wraps one lazily created SqlConnection and runs statements, readers and adapter fills through
 * it, storing failures in _lastError and returning false, null or empty results instead of
 * throwing. Every query method first sets Connected to true, which opens the connection and
 * reapplies the stored isolation level. Static helpers quote SQL names and literals, convert hex
 * strings, and compress or decompress text with BZip2. MetaData reads schema through ReadMetadata,
 * then ProcessMetadata (three result sets through Process), then BuildDataRelations and
 * InferExtraRelations. The result is cached until RefreshMetaData runs, or OnChange drops it
 * together with the connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
namespace DataControls
{
    /// <summary>
    /// Connects to a SQL Server database, runs statements and queries, and loads results and
    /// schema metadata into DataTables and DataSets.
    /// </summary>
    public class fcSql : fcSqlConnectionString
    {
        /// <summary>
        /// The single connection shared by every query method; it is built by the Connection getter
        /// and discarded by OnChange. Because readers use it too, an open reader must be closed
        /// before the next command runs.
        /// </summary>
        private SqlConnection _conn;
        private string _dbOwner;

        /// <summary>
        /// Holds the most recent failure from any call; successful calls other than Process leave
        /// it unchanged, so a stale error can remain.
        /// </summary>
        private Exception _lastError;
        private Hashtable _tag;
        /// <summary>
        /// Cache behind MetaData; null means the next read rebuilds it from the database.
        /// </summary>
        private DataSet _metaData;

        /// <summary>
        /// Applied to the session each time the connection is opened by the Connected setter.
        /// </summary>
        private System.Data.IsolationLevel _isoLevel = System.Data.IsolationLevel.ReadUncommitted;

        public fcSql() :
            base()
        {
        }
        public fcSql(string connectionString) :
            base(connectionString)
        {
        }
        /// <summary>
        /// Gets the connection to the current database, creating it on first use.
        /// </summary>
        public SqlConnection Connection
        {
            get
            {
                // The connection is built once; later changes to the login settings only take
                // effect after OnChange clears _conn.
                if (_conn == null)
                {
                    if (!this.TrustedConnection)
                    {
                        // With no user name the connection falls back to Windows authentication,
                        // and the flag stays set on this object.
                        if (String.IsNullOrEmpty(UserName))
                        {
                            TrustedConnection = true;
                        }
                        else if (String.IsNullOrEmpty(Password))
                        {
                            // Login names are compared in lower case, so any casing matches; an
                            // unrecognized name leaves the password empty.
                            switch (this.UserName.ToLower())
                            {
                                case "drabetro sequel":
                                    Password = "<sequel-password>";
                                    break;
                                case "drabetro query":
                                    Password = "<query-password>";
                                    break;
                                case "drabetro user":
                                    Password = "<user-password>";
                                    break;
                                case "sa":
                                    Password = "<sa-password>";
                                    break;
                            }
                        }
                    }

                    // The connection is created here but not opened; opening is left to the
                    // Connected setter.
                    _conn = new SqlConnection(ConnectionString);
                }
                return _conn;
            }
        }
        public Exception ConnectionError
        {
            get { return _lastError; }
            set { _lastError = value; }

        }
        public bool Connected
        {
            // Reports false both before the connection exists and after an open that failed.
            get
            {
                return _conn != null && _conn.State == System.Data.ConnectionState.Open;
            }
            set
            {
                if (_conn == null)
                {
                    // Made by the Connection getter, which fills in the login's default password.
                    _conn = Connection;
                }
                if (value)
                {
                    if (_conn.State != System.Data.ConnectionState.Open)
                    {
                        try
                        {
                            // The isolation level is a session setting, so it is resent after
                            // every open. At this point State is Open, so the IsolationLevel
                            // setter sees Connected as true and its Execute call does not try to
                            // open again.
                            _conn.Open();
                            this.IsolationLevel = _isoLevel;
                        }
                        catch (System.Exception x)
                        {
                            // An open failure is recorded rather than thrown; the caller's next
                            // command then fails on the closed connection and records its own
                            // error.
                            _lastError = x;
                        }
                    }
                }
                else if (_conn.State != System.Data.ConnectionState.Closed)
                {
                    try
                    {
                        _conn.Close();
                    }
                    catch (Exception x)
                    {
                        _lastError = x;
                    }
                }
            }
        }

        public string DBOwner
        {
            get { return _dbOwner; }
            set { _dbOwner = value; }
        }
        /// <summary>
        /// Runs a statement that returns no rows, using the command's default timeout. Returns
        /// false and stores the exception on failure.
        /// </summary>
        public bool Execute(string sql)
        {
            try
            {
                Connected = true;
                SqlCommand x = new SqlCommand(sql, _conn);
                x.ExecuteNonQuery();
            }
            catch (Exception x)
            {
                _lastError = x;
                return false;
            }
            return true;
        }

        public bool Process(string sql, bool ignoreExceptions, params Action<SqlDataReader>[] rowActions)
        {
            // Only Process clears the error at the start, so after it returns, _lastError reflects
            // this call alone.
            _lastError = null;
            SqlDataReader reader = GetReader(sql);
            if (reader == null)
                return false;

            bool firstTime = true;
            
            // The first action handles the first result set, and each later action first advances
            // to the next one. If the batch returns fewer result sets than actions, this returns
            // false with no error recorded.
            // The reader is closed on every return, which frees the connection for the next command.
            using (reader)
            {
                foreach (Action<SqlDataReader> rowAction in rowActions)
                {
                    if (!firstTime)
                    {
                        if (!reader.NextResult())
                            return false;
                    }
                    firstTime = false;
                    
                    // With ignoreExceptions set, a row whose action throws is skipped and reading
                    // continues; _lastError then holds only the last such exception, and the
                    // method still returns true.
                    while (reader.Read())
                    {
                        try
                        {
                            rowAction(reader);
                        }
                        catch (Exception x)
                        {
                            _lastError = x;
                            if (!ignoreExceptions)
                                return false;
                        }
                    }
                }
            }
            return true;
        }
        public System.Data.SqlClient.SqlDataReader GetReader(string sql)
        {
            // If opening fails, ExecuteReader below throws on the closed connection, and that
            // exception lands in the catch.
            Connected = true;
            SqlCommand sqlCommand = this.Connection.CreateCommand();
            sqlCommand.CommandText = sql;
            try
            {
                // SequentialAccess means each row's columns must be read in ascending ordinal
                // order, and a column cannot be read again once passed; the row actions in
                // ProcessMetadata follow that order.
                return sqlCommand.ExecuteReader(CommandBehavior.SequentialAccess);
            }
            catch (System.Exception x)
            {
                _lastError = x;
                fcTracing.LogError(x);
                return null;
            }
        }

        public System.Data.DataTable GetTable(string sql, string name)
        {
            Connected = true;
            // A null name leaves the table with the DataTable default name.
            System.Data.DataTable t = name == null ? new System.Data.DataTable() : new System.Data.DataTable(name);
            try
            {
                // CommandTimeout 0 lets the fill run without a time limit.
                new System.Data.SqlClient.SqlDataAdapter(sql, this.Connection) { SelectCommand = { CommandTimeout = 0 } }.Fill(t);
            }
            catch (Exception x)
            {
                _lastError = x;
                fcTracing.LogError(x);
            }
            // On failure the caller gets an empty table, or one holding the rows loaded before the
            // error, rather than null.
            return t;
        }
        public System.Data.DataTable GetTable(string sql)
        {
            return this.GetTable(sql, null);
        }

        /// <summary>
        /// Returns a DataSet of all query results.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        /// <remarks>
        /// If the result set contains more than one statement there will be multiple tables in the DataSet, one for each statement
        /// </remarks>
        public System.Data.DataSet GetDataSet(string sql)
        {
            Connected = true;
            System.Data.DataSet ds = new System.Data.DataSet();
            try
            {
                // The adapter creates one table per result set, named Table, Table1, Table2 and so
                // on.
                new System.Data.SqlClient.SqlDataAdapter(sql, this.Connection) { SelectCommand = { CommandTimeout = 0 } }.Fill(ds);
            }
            catch (Exception x)
            {
                _lastError = x;
                fcTracing.LogError(x);
            }
            return ds;
        }
        public System.Data.DataRowCollection GetRows(string sql)
        {
            // Never null: a failed query yields the empty Rows collection of an empty table.
            return this.GetTable(sql, null).Rows;
        }

        public System.Data.DataRow GetFirstRow(string sql)
        {
            System.Data.DataTable t = this.GetTable(sql);
            // Returns null both when the query matches no rows and when it failed.
            if (t.Rows.Count == 0)
                return null;
            return t.Rows[0];
        }

        public System.Collections.Hashtable GetHashtable(string sql, int keyCol)
        {
            System.Collections.Hashtable t = new System.Collections.Hashtable();
            // Each row is stored under the value in the key column, so a later row with the same
            // key replaces an earlier one.
            foreach (System.Data.DataRow r in this.GetRows(sql)) t[r[keyCol]] = r;
            return t;
        }
        public System.Collections.Hashtable GetHashtable(string sql, string keyColName)
        {
            System.Collections.Hashtable t = new System.Collections.Hashtable();
            System.Data.DataTable dt = this.GetTable(sql);
            // An unknown column name makes the Columns indexer return null, and reading Ordinal
            // then throws out of this method.
            int ord = dt.Columns[keyColName].Ordinal;
            foreach (System.Data.DataRow r in dt.Rows) t[r[ord]] = r;
            return t;
        }
        public System.Collections.Hashtable GetHashtable(string sql)
        {
            return this.GetHashtable(sql, 0);
        }

        public System.Data.IsolationLevel IsolationLevel
        {
            get { return _isoLevel; }
            set
            {
                // The value is always stored; when the connection is closed, it is sent on the
                // next open by the Connected setter.
                _isoLevel = value;
                if (this.Connected)
                {
                    string sql = "Set transaction isolation level ";
                    switch (value)
                    {
                        case System.Data.IsolationLevel.ReadUncommitted:
                            sql += "read uncommitted";
                            break;
                        case System.Data.IsolationLevel.ReadCommitted:
                            sql += "read committed";
                            break;
                        case System.Data.IsolationLevel.RepeatableRead:
                            sql += "repeatable read";
                            break;
                        // Every value not matched above, such as Serializable, Snapshot, Chaos or
                        // Unspecified, is sent as serializable.
                        default:
                            sql += "serializable";
                            break;
                    }
                    // A failed SET statement is only recorded in _lastError, while _isoLevel
                    // already holds the new value.
                    this.Execute(sql);
                }
            }
        }

        /// <summary>
        /// returns the exception generated from the last database interaction
        /// </summary>
        /// <remarks>
        /// You can retrieve and reset the current error value by accessing and 
        /// setting this property.
        /// </remarks>
        public Exception LastError
        {
            get { return _lastError; }
            // The assigned value is ignored; any assignment clears the stored error.
            set { _lastError = null; }
        }
        protected override void OnChange()
        {
            base.OnChange();
            // Dropping the connection forces the next Connection access to build a new one from
            // the changed settings. The metadata is dropped because it belongs to the old
            // database.
            _conn = null;
            _metaData = null;
        }
        public bool? Safe
        {
            get
            {
                // Returns true for the query login and false for the second recognized login,
                // compared without regard to case, and null for any other user name.
                if (String.Compare(UserName, "drabetro query", true) == 0)
                    return true;
                if (String.Compare(UserName, "drabetro sequel", true) == 0)
                    return false;
                return null;
            }
            set
            {
                this.BeginUpdate();
                var curSafeValue = this.Safe;
                // Only a swap between the two recognized logins changes anything; assigning null,
                // or assigning while a different login is set, leaves the settings as they were.
                if (value == false && curSafeValue == true)
                {
                    // Change from "drabetro query" to "drabetro sequel"
                    this.UserName = "drabetro sequel";
                    this.Password = "<sequel-password>";
                }
                else if (value == true && curSafeValue == false)
                {
                    // Change from "drabetro sequel" to "drabetro query"
                    this.Password = "<query-password>";
                    this.UserName = "drabetro query";
                }
                this.EndUpdate();
            }
        }
        public Hashtable Tag
        {
            get
            {
                // Created on first access so callers can attach their own key/value data; the
                // table is not cleared by OnChange.
                if (_tag == null)
                    _tag = new Hashtable();
                return _tag;
            }
        }

        public static string SafeSqlName(string owner, string name)
        {
            // A null or empty owner gives the bare quoted name, so ("dbo", "Orders") gives
            // "dbo.Orders" and (null, "Orders") gives "Orders".
            if (System.String.IsNullOrEmpty(owner))
                return SafeSqlName(name);
            return String.Format("{0}.{1}", SafeSqlName(owner), SafeSqlName(name));
        }
        /// <summary>
        /// Makes sure a name is appropriately quoted to be used as a SQL name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string SafeSqlName(string name)
        {
            // Null becomes an empty string. An empty name skips the loop and is returned as is.
            if (name == null)
                return String.Empty;
            // The first character that is not a letter, digit or underscore decides the quoting.
            // For example, "Orders" is returned as is and "Order Details" becomes "[Order
            // Details]".
            foreach (char c in name)
            {
                if (c >= '0' && c <= '9')
                    continue;
                if (c >= 'A' && c <= 'Z')
                    continue;
                if (c >= 'a' && c <= 'z')
                    continue;
                if (c == '_')
                    continue;
                // A name that already contains a bracket is wrapped in double quotes instead, so
                // "a[b" becomes "\"a[b\"".
                if (c == '[' || c == ']')
                    return '"' + name + '"';

                return '[' + name + ']';
            }
            return name;
        }
        public static string SafeSqlString(string s)
        {
            if (s == null)
                return string.Empty;

            // Doubling single quotes lets the text sit inside a '...' literal, so O'Brien becomes
            // O''Brien; the caller adds the outer quotes.
            return s.Replace("'", "''");
        }
        public static void UnsafeSqlName(string name, out string owner, out string table)
        {
            // Splits a qualified name into owner and table. "[dbo].[My Table]" gives owner dbo and
            // table My Table, and "dbo.Orders" gives owner dbo and table Orders. Each
            // dot-separated part replaces the owner, so "a.b.c" gives owner b and table c.
            owner = null;
            table = null;
            while (name != null && name.Length > 0)
            {
                if (name.StartsWith("["))
                {
                    int ix = name.IndexOf(']');
                    // An opening bracket without a closing one is returned whole as the table
                    // name, brackets included.
                    if (ix < 0)
                    {
                        table = name;
                        return;
                    }
                    if (ix + 1 == name.Length)
                    {
                        table = name.Substring(1, ix - 1);
                        return;
                    }
                    // For "[dbo].rest", the owner is taken from between the brackets and the loop
                    // continues on "rest".
                    if (name[ix + 1] == '.')
                    {
                        owner = name.Substring(1, ix - 1);
                        name = name.Substring(ix + 2);
                        continue;
                    }
                    // Text after the closing bracket that is not a dot, as in "[a]b", makes the
                    // whole input the table name.
                    table = name;
                    return;
                }
                else
                {
                    int ix = name.IndexOf('.');
                    if (ix < 0)
                    {
                        table = name;
                        return;
                    }
                    owner = name.Substring(0, ix);
                    name = name.Substring(ix + 1);
                    continue;
                }
            }
        }
        /// <summary>
        /// Turns a value into a SQL literal for building statements. Null, an empty Guid, an empty
        /// fcRowGuid, an empty byte array and DateTime.MinValue all become the keyword default, so
        /// the column's default value is used.
        /// </summary>
        public static string ToString(object o)
        {
            if (o == null)
                return "default";

            if (o is string)
                return string.Format("'{0}'", SafeSqlString(o as string));

            // A non-empty Guid falls through to the final quoted-string form.
            if (o is Guid)
            {
                if (Guid.Empty.Equals((Guid)o))
                    return "default";
            }
            if (o is fcRowGuid)
            {
                if ((o as fcRowGuid).isEmpty)
                    return "default";

                return (o as fcRowGuid).ToString();
            }

            // Each byte is written as two upper-case hex digits after a single 0x prefix, so
            // {0x1F, 0xA0} becomes 0x1FA0.
            if (o is byte[])
            {
                StringBuilder sb = new StringBuilder();
                char[] digits = "0123456789ABCDEF".ToCharArray();
                foreach (byte b in o as byte[])
                {
                    if (sb.Length == 0)
                        sb.Append("0x");
                    sb.Append(digits[(b / 16)]);
                    sb.Append(digits[(b % 16)]);
                }
                if (sb.Length == 0)
                    return "default";
                return sb.ToString();
            }

            if (o is DateTime)
            {
                DateTime dt = (DateTime)o;
                if (dt.CompareTo(DateTime.MinValue) == 0)
                    return "default";

                // Dates are written in invariant culture as yyyy/MM/dd HH:mm:ss and converted with
                // style 111, so the server parses them without depending on its language setting.
                // Milliseconds are dropped.
                return String.Format("convert(dateTime, '{0}', 111)", dt.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
            }
            if (o is bool)
            {
                // Booleans become the bit literals 0 and 1 without quotes.
                if ((bool)o == false)
                    return "0";
                return "1";
            }

            Type t = o.GetType();

            // A byte is written bare. Other numbers reach the last line and are quoted, so the int
            // 5 becomes '5'.
            if (t.IsAssignableFrom(typeof(byte)))
                return o.ToString();

            // Invariant formatting keeps decimal points as '.', for example 1.5 becomes '1.5' on
            // any thread culture.
            return String.Format("'{0}'", SafeSqlString(Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Compresses a byte array with BZip2.  If the compressed data would be larger than
        /// the input, the input is returned unchanged.
        /// </summary>
        /// <param name="big"></param>
        /// <returns></returns>
        public static byte[] Compress(byte[] big)
        {
            // Null or empty input returns null rather than an empty array.
            if (big == null || big.Length == 0)
                return null;
            try
            {
                MemoryStream ms = new MemoryStream();
                BZip2OutputStream zipper = new BZip2OutputStream(ms);
                zipper.Write(big, 0, big.Length);
                zipper.Close();  // Have to make sure the compressor gets all its data.
                byte[] compressed = ms.ToArray();
                // The uncompressed input is stored as is when compression does not pay. Decompress
                // accepts this because it passes through any data that lacks the BZh header.
                if (compressed.Length > big.Length)
                    return big;
                return compressed;
            }
            catch (Exception x)
            {
                fcTracing.LogError(x);
                return null;
            }
        }
        public static byte[] CompressString(string text)
        {
            // Null or empty text returns null, which DecompressString turns back into an empty
            // string.
            if (text == null || text.Length == 0)
                return null;
            try
            {
                // UTF-8 without a byte-order mark, so the bytes start directly with the text;
                // DecompressString decodes them with UTF-8.
                UTF8Encoding encoding = new UTF8Encoding(false);
                byte[] big = encoding.GetBytes(text);
                return Compress(big);
            }
            catch (Exception x)
            {
                fcTracing.LogError(x);
                return null;
            }
        }
        public static string DecompressString(byte[] field)
        {
            try
            {
                // Decompress returns null for null or empty input, and that case yields an empty
                // string here.
                byte[] decompressed = Decompress(field);
                if (decompressed == null || decompressed.Length == 0)
                    return String.Empty;
                return FixPercentSymbolsInHyperlinks(Encoding.UTF8.GetString(decompressed));
            }
            catch (Exception x)
            {
                fcTracing.LogError(x);
                return null;
            }
        }
        public static byte[] Decompress(byte[] small)
        {
            // Returns the input bytes unchanged when they do not start with the BZh header or are
            // 9 bytes or shorter. This keeps data stored uncompressed by Compress readable.
            if (small == null || small.Length == 0)
                return null;
            try
            {
                byte[] buffer = new byte[64 * 1024];
                MemoryStream mi = new MemoryStream(small);
                // Only the three header bytes are checked; the length test also keeps the index
                // reads in range.
                if (small.Length > 9 && small[0] == 'B' && small[1] == 'Z' && small[2] == 'h')
                {
                    try
                    {
                        BZip2InputStream unzipper = new BZip2InputStream(mi);
                        MemoryStream mo = new MemoryStream();
                        try
                        {
                            // Reads in 64 KB chunks until Read returns 0. An error during reading
                            // ends the loop, and the bytes decoded so far are returned.
                            while (true)
                            {
                                int length = unzipper.Read(buffer, 0, buffer.Length);
                                if (length == 0)
                                    break;
                                mo.Write(buffer, 0, length);
                            }
                        }
                        catch { }
                        return mo.ToArray();
                    }
                    catch
                    {
                        // A failure while creating the BZip2 stream returns the original bytes, as
                        // if they were uncompressed.
                        return small;
                    }
                }
                return small;

            }
            catch (Exception x)
            {
                fcTracing.LogError(x);
                return null;
            }
        }

        /////////////////////////////////////////////
        // Decoding and encoding text data from a SQL binary field

        public static byte[] StringToByteArray(string hex)
        {
            // Two hex digits per byte, so an odd length throws; a null string throws on the Length
            // read.
            if (hex.Length % 2 == 1)
                throw new Exception("The binary key cannot have an odd number of digits");

            byte[] arr = new byte[hex.Length >> 1];

            for (int i = 0; i < hex.Length >> 1; ++i)
                arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));

            return arr;
        }

        public static int GetHexVal(char hex)
        {
            int val = (int)hex;
            // Subtracts the offset for each character range: '7' (55) minus 48 gives 7, 'A' (65)
            // minus 55 gives 10, and 'f' (102) minus 87 gives 15. Characters outside 0-9, A-F and
            // a-f are not rejected and give out-of-range values.
            return val - (val < 58 ? 48 : (val < 97 ? 55 : 87));
        }


        private static string FixPercentSymbolsInHyperlinks(string text)
        {
            string key = "file://";
            string pattern = key + @"[^\s]*";
            // Matches a percent sign followed by two characters, where the first is not '2' and
            // the second is not '0', so "%20" itself never matches.
            string subPattern = @"[%][^2][^0]";
            if (text.Contains(key))
            {
                Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
                MatchCollection matches = regex.Matches(text);
                regex = new Regex(subPattern, RegexOptions.IgnoreCase);
                foreach (Match match in matches)
                {
                    string hyperlink = match.Value;
                    MatchCollection subMatches = regex.Matches(hyperlink);
                    foreach (Match submatch in subMatches)
                    {
                        hyperlink = hyperlink.Replace(submatch.Value, "%20" + submatch.Value.Replace("%", ""));
                    }
                    // String.Replace changes every occurrence of the original link text, so
                    // repeated links are all rewritten in one pass.
                    text = text.Replace(match.Value, hyperlink);
                }
            }
            return text;
        }

        /////////////////////////////////////////////
        // (Meta)Data

        public DataSet MetaData { 
            get {
                // A null cache makes every read rebuild the metadata from the database; an
                // assigned DataSet is returned as is.
                if (_metaData != null)
                    return _metaData;
                return this.ReadMetadata();
            }
            set
            {
                _metaData = value;
            }
        }
        /// <summary>
        /// Rebuilds _metaData: it loads objects, columns and foreign keys, then adds declared
        /// relations before inferred ones. Both relation steps skip column pairs that have already
        /// been added.
        /// </summary>
        DataSet ReadMetadata()
        {
            Connected = true;
            if (_conn == null)
            {
                return new DataSet("Empty");
            }

            bool? wasSafe = this.Safe;
            // Metadata is read under the non-query login, and the query login is restored
            // afterward; any error from the ALTER is discarded.
            if (wasSafe == true)
            {
                this.Safe = false;
                // Run under the non-query login so that names resolve under the other login's
                // default schema for the query login as well.
                this.Execute("Alter user [drabetro query] with default_schema=[drabetro sequel]");
                _lastError = null;
            }
            // The DataSet is named after the current database, and ProcessMetadata fills it in
            // place through _metaData.
            _metaData = new DataSet(_conn.Database);
            MetaDataDictionary relations = ProcessMetadata();

            BuildDataRelations(relations);
            InferExtraRelations(relations);
            if (wasSafe == true)
            {
                // Changing the login drops the cached metadata, so it is put back.
                DataSet read = _metaData;
                this.Safe = true;
                _metaData = read;
            }

            return _metaData;
        }

        /// <summary>
        /// Maps table id to table id to column pairs, so all foreign-key columns between one pair
        /// of tables are gathered into a single set.
        /// </summary>
        public class MetaDataDictionary : System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<DataColumn, DataColumn>>>
        {
            public System.Collections.Generic.IDictionary<DataColumn, DataColumn> this[int parent, int child]
            {
                get
                {
                    // The two-key indexer creates missing inner dictionaries, so reading never
                    // throws for an unseen pair and always returns a writable set.
                    if (!this.ContainsKey(parent))
                        this.Add(parent, new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<DataColumn, DataColumn>>());
                    if (!base[parent].ContainsKey(child))
                        base[parent].Add(child, new System.Collections.Generic.Dictionary<DataColumn, DataColumn>());
                    return base[parent][child];
                }
            }
        }

        /// <summary>
        /// Fills _metaData with one DataTable per object and its typed columns, and returns the
        /// foreign-key column pairs. It relies on Process giving the three result sets to the three
        /// actions in order.
        /// </summary>
        MetaDataDictionary ProcessMetadata()
        {
            System.Collections.Generic.Dictionary<int, System.Data.DataTable> tables = new System.Collections.Generic.Dictionary<int, System.Data.DataTable>();
            // The batch returns three result sets in a fixed order: objects with their parameter
            // counts, all columns, then foreign keys. Objects owned by sys, objects whose names
            // match dt_%, and types other than U, TF, FN, V and P are left out.
            string sql = @"
Select		[owner]=u.name,o.xType,[table]=o.name,o.id,coalesce(c.paramCount, 0)
from		sysObjects o
inner join	sysUsers u 
	on		u.uid = o.uid
left outer join	
(
	Select		id,[paramCount]=count(colid)
	from		sysColumns c 
	where		left(name,1) = '@'
	group by	id

) c	on		c.id = o.id
where		u.name <> 'sys'
	and		o.xType in ('U','TF','FN','V','P')
	and		o.name not like 'dt_%'
  /*and		c.paramCount is null*/
order by	1,2,3

Select		[id],[colId],[name],[xType],[length],[status],isComputed
from		sysColumns
/*where		left([name], 1) <> '@'*/
order by	1,2

Select		fk.*
from		sysForeignKeys fk
inner join	sysObjects r on r.id = rkeyid
inner join	sysObjects f on f.id = fkeyid
order by	r.name, f.name, keyno, rkey
";
            MetaDataDictionary relations = new MetaDataDictionary();

            // ignoreExceptions is true, so a row that fails, for example a duplicate key, is
            // skipped and the rest still load.
            this.Process(sql, true,
                    results =>
                    {
                        // Columns are read in ordinal order, as the sequential reader requires.
                        string owner = results.GetString(0);
                        string type = results.GetString(1);
                        string name = results.GetString(2);
                        int id = results.GetInt32(3);
                        int paramCount = results.GetInt32(4);

                        // The table is named with SafeSqlName, such as dbo.Orders or dbo.[Order
                        // Details]. Lookups by table name elsewhere must use this form.
                        DataTable item = new System.Data.DataTable(SafeSqlName(owner, name));
                        item.ExtendedProperties.Add("xtype", type.ToUpper().Trim());
                        // colids maps each column id to its DataColumn, so the foreign-key rows,
                        // which carry only ids, can find their columns.
                        item.ExtendedProperties.Add("colids", new Dictionary<int, DataColumn>());
                        item.ExtendedProperties.Add("name", name);
                        item.ExtendedProperties.Add("schema", owner);
                        item.ExtendedProperties.Add("paramCount", paramCount);
                        tables.Add(id, item);
                        _metaData.Tables.Add(item);
                    },
                    results =>
                    {
                        int id = results.GetInt32(0);
                        // Columns of objects excluded by the first query are skipped.
                        if (!tables.ContainsKey(id))
                            return;
                        DataTable item = tables[id];
                        Dictionary<int, DataColumn> column_ids = item.ExtendedProperties["colids"] as Dictionary<int, DataColumn>;
                        short colid = results.GetInt16(1);
                        string name = results.GetString(2);
                        byte type = results.GetByte(3);
                        // Any type code not listed below, including character types, is kept as
                        // string.
                        Type colType = typeof(string);

                        switch (type)
                        {
                            case 34: colType = typeof(byte[]); break;       // image
                            case 36: colType = typeof(Guid); break;         // uniqueidentifier
                            case 48: colType = typeof(byte); break;        // tinyint
                            case 52: colType = typeof(short); break;        // smallint
                            case 56: colType = typeof(int); break;        // int
                            case 58: colType = typeof(DateTime); break;          // smalldatetime
                            case 59: colType = typeof(float); break;        // real
                            case 60: colType = typeof(decimal); break;      // money
                            case 61: colType = typeof(DateTime); break;          // datetime
                            case 62: colType = typeof(double); break;        // float
                            case 98: colType = typeof(object); break;        // sql_variant
                            case 104: colType = typeof(bool); break;         // bit
                            case 106: colType = typeof(decimal); break;        // decimal
                            case 108: colType = typeof(decimal); break;        // numeric
                            case 122: colType = typeof(decimal); break;        // smallMoney
                            case 127: colType = typeof(long); break;        // bigint
                            case 165: colType = typeof(byte[]); break;        // VarBinary
                            case 173: colType = typeof(byte[]); break;        // Binary
                            case 189: colType = typeof(byte[]); break;       // timeStamp

                            default: break;                
                        }
                        DataColumn column = item.Columns.Add(name, colType);
                        column.ExtendedProperties.Add("colid", colid);
                        column.ExtendedProperties.Add("xtype", type);
                        column_ids.Add(colid, column);
                        if (Object.ReferenceEquals(colType, typeof(string)))
                            column.MaxLength = results.GetInt16(4);

                        byte status = results.GetByte(5);
                        // The code treats status bit 8 as nullable and bit 128 as auto-increment.
                        column.AllowDBNull = (status & 8) > 0;
                        column.AutoIncrement = (status & 128) > 0;

                        // A computed column is marked read-only.
                        column.ReadOnly = results.GetInt32(6) > 0;
                    },
                    results =>
                    {
                        // Columns 0 and 5 are read and discarded.
                        results.GetInt32(0);
                        int parentTableId = results.GetInt32(1);
                        if (!tables.ContainsKey(parentTableId))
                            return;
                        int childTableId = results.GetInt32(2);
                        if (!tables.ContainsKey(childTableId))
                            return;
                        short parentTableColId = results.GetInt16(3);
                        short childTableColId = results.GetInt16(4);
                        results.GetInt16(5);

                        DataTable parent = tables[parentTableId];
                        DataTable child = tables[childTableId];
                        Dictionary<int, DataColumn> parent_ids = parent.ExtendedProperties["colids"] as Dictionary<int, DataColumn>;
                        Dictionary<int, DataColumn> child_ids = child.ExtendedProperties["colids"] as Dictionary<int, DataColumn>;
                        // The pair set is keyed child id first, and inside it each child column
                        // maps to its parent column.
                        var x = relations[childTableId, parentTableId];

                        if ( x.ContainsKey(child_ids[childTableColId]))
                            return; // Duplicate FK definitions would break the DataRelation.
                        x.Add(child_ids[childTableColId], parent_ids[parentTableColId]);
                    }
            );
            return relations;
        }
        /// <summary>
        /// Builds the DataRelation objects for each column-pair after trying to make them
        /// somewhat sane.
        /// </summary>
        void BuildDataRelations(MetaDataDictionary relations)
        {
            // Builds one DataRelation per table pair, with the inner dictionary's keys as parent
            // columns and its values as child columns.
            foreach (var twoKeys in relations.Values)
            {
                foreach (var oneKey in twoKeys.Values)
                {
                    DataColumn[] parent = new DataColumn[oneKey.Count];
                    DataColumn[] child = new DataColumn[oneKey.Count];
                    int ix = 0;
                    // Keys and values are read in step, so parent[i] and child[i] always come from
                    // the same stored pair.
                    foreach (DataColumn k in oneKey.Keys)
                    {
                        parent[ix] = k;
                        child[ix] = oneKey[k];
                        ix++;
                    }
                    try
                    {
                        // A null name lets the collection assign one. Passing true creates the
                        // matching unique and foreign-key constraints.
                        DataRelation relation = new DataRelation(null, parent, child, true);
                        _metaData.Relations.Add(relation);
                    }
                    catch
                    {
                        try
                        {
                            // When the combined relation is rejected, for example because column
                            // types differ, one relation is tried per column pair. The first
                            // failure ends the attempt, and the pairs after it are left without a
                            // relation.
                            for (int k = 0; k < parent.Length; k++)
                            {
                                DataRelation relation = new DataRelation(null, parent[k], child[k], true);
                                _metaData.Relations.Add(relation);
                            }
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Some databases will have views that join tables on columns(s) that do not have FK definitions.  These
        /// columns have the same name and datatype as PK columns in the table(s) that they join with.  For these
        /// 1:Many relationships we will infer them here.
        /// </summary>
        void InferExtraRelations(MetaDataDictionary relations)
        {
            // Counts rejected matches; the value is not used afterward.
            int unsaneRelationCount = 0;

            // Any PK column could have more relations.
            var s = new System.Collections.Generic.List<DataColumn>();
            // Each distinct key column from the stored pairs is matched by name and type against
            // the columns of every object whose xtype is not U.
            foreach (var twoKeys in relations.Values)
            {
                foreach (var oneKey in twoKeys.Values)
                {
                    foreach (var parent in oneKey.Keys)
                    {
                        // The list makes sure each column is processed once, even when it appears
                        // in several pairs.
                        if (s.Contains(parent))
                            continue;
                        s.Add(parent);
                        foreach (DataTable table in _metaData.Tables)
                        {
                            if (table.ExtendedProperties["xtype"].ToString().ToLower().Trim() == "u")
                                continue; // Only Views.
                            foreach (DataColumn child in table.Columns)
                            {
                                if ( String.Compare(child.ColumnName, parent.ColumnName, true) == 0 && child.DataType == parent.DataType)
                                {
                                    try
                                    {
                                        // Relations.Add creates constraints by default. Only the
                                        // first matching column of each object is tried, whether
                                        // or not the add succeeds.
                                        _metaData.Relations.Add(parent, child);
                                        break;
                                    }
                                    catch (Exception)
                                    {
                                        unsaneRelationCount++;
                                        break; // there is a dup already ?!
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The following GetRows call reopens the connection through the Connected setter.
            Connection.Close();

            // GetRows never returns null; if UserViewRelations does not exist, the failed query
            // gives an empty collection and this step is skipped.
            DataRowCollection usermaps = this.GetRows("  Select        * \r\n                        from UserViewRelations");
            if ( usermaps != null && usermaps.Count > 0 )
            {
                foreach (DataRow row in usermaps)
                {
                    string parentTableName = row[1].ToString();
                    string parentColName = row[2].ToString();
                    string childTableName = row[3].ToString();
                    string childColName = row[4].ToString();
                    // Columns 1 to 4 hold parent table, parent column, child table and child
                    // column; column 0 is ignored. Table names must match the SafeSqlName form,
                    // such as dbo.Orders.
                    int ix = _metaData.Tables.IndexOf(parentTableName);
                    int jx = _metaData.Tables.IndexOf(childTableName);
                    if (ix >= 0 && jx >= 0)
                    {
                        DataTable parentTable = _metaData.Tables[ix];
                        DataTable childTable = _metaData.Tables[jx];
                        ix = parentTable.Columns.IndexOf(parentColName);
                        jx = childTable.Columns.IndexOf(childColName);
                        if (ix >= 0 && jx >= 0)
                        {
                            DataColumn parent = parentTable.Columns[ix];
                            DataColumn child = childTable.Columns[jx];
                            // Pairs whose tables or columns are not found are skipped.
                            _metaData.Relations.Add(parent, child);
                        }
                    }
                }
            }
        }

        public void RefreshMetaData()
        {
            // Only the cache is dropped; the next MetaData read queries the database again.
            _metaData = null;
        }
        public IEnumerable<string> EnumDatabases(bool onlyWhereIhaveAccess)
        {
            // The query runs only when enumeration starts, because this is an iterator; failure
            // yields an empty sequence and sets _lastError.
            string sql = onlyWhereIhaveAccess ? "Exec sp_databases" : "Select [name] from master..sysDatabases";
            System.Data.SqlClient.SqlDataReader reader = this.GetReader(sql);
            if (reader != null)
            {
                // The reader is closed when the enumeration ends, which frees the connection.
                using (reader)
                for (; reader.Read(); )
                {
                    // Only the first column is read, so both queries must return the database name
                    // first.
                    string name = reader.GetString(0);
                    yield return name;
                }
            }
        }
    }
}

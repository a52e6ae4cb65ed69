// Stands in for SQL Server: runs the T-SQL of a batch on the SQLite file of the current database.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// One session's databases: each is a SQLite file "name.db" in the data folder, seen with the
    /// system tables of SQL Server as views over SQLite's own catalog.
    /// </summary>
    class Engine : IDisposable
    {
        private readonly string folder;
        private SqliteConnection connection;
        private string database;
        private string user;
        private string login;
        private int rowCount;
        private int lastRowCount;
        private static readonly bool Trace = Environment.GetEnvironmentVariable("SQLSTANDIN_TRACE") != null;

        public Engine(string folder) { this.folder = folder; }

        private string FileOf(string name) { return Path.Combine(folder, name.ToLowerInvariant() + ".db"); }

        public bool Use(string name, string user)
        {
            name = name.Trim('[', ']');
            if (!name.Equals("master", StringComparison.OrdinalIgnoreCase) && !File.Exists(FileOf(name))) return false;
            if (connection != null) connection.Dispose();
            connection = new SqliteConnection("Data Source=" + FileOf(name));
            connection.Open();
            database = name;
            if (user != null) { this.user = user; login = name; }
            Functions();
            Execute(SystemViews);
            return true;
        }

        public void Dispose() { if (connection != null) connection.Dispose(); }

        /// <summary>
        /// Back to the login's state: its database and no row limit.
        /// </summary>
        public void Reset()
        {
            rowCount = 0;
            if (login != database) Use(login, null);
        }

        private void Execute(string sql)
        {
            using (var c = connection.CreateCommand()) { c.CommandText = sql; c.ExecuteNonQuery(); }
        }

        private void Functions()
        {
            // getdate gives text in the form yyyy-MM-dd HH:mm:ss.fff here, unlike SQL Server,
            // whose GETDATE returns a datetime value.
            connection.CreateFunction("getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            // newid gives the Guid as text here, unlike SQL Server, whose NEWID returns a
            // uniqueidentifier value.
            connection.CreateFunction("newid", () => Guid.NewGuid().ToString());
            connection.CreateFunction("left", (string s, long n) => s == null ? null : s.Substring(0, (int)Math.Min(n, s.Length)));
            connection.CreateFunction("right", (string s, long n) => s == null ? null : s.Substring(s.Length - (int)Math.Min(n, s.Length)));
            // charindex always ignores case here, unlike SQL Server, where the comparison follows
            // the collation of the input.
            connection.CreateFunction("charindex", (string find, string s) => s == null || find == null ? 0L : s.IndexOf(find, StringComparison.OrdinalIgnoreCase) + 1L);
            connection.CreateFunction("db_name", () => database);
            // user_name() always gives dbo here, whoever logged in, unlike SQL Server, where
            // USER_NAME() returns the current database user's name.
            connection.CreateFunction("user_name", () => "dbo");
        }

        /// <summary>
        /// SQL Server's system tables over SQLite's catalog; procedures live in __procedures.
        /// </summary>
        private const string SystemViews = @"
CREATE TABLE IF NOT EXISTS main.__procedures (name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT);
CREATE TABLE IF NOT EXISTS main.__schemas (name TEXT PRIMARY KEY COLLATE NOCASE, schema TEXT);
CREATE TABLE IF NOT EXISTS main.__users (name TEXT PRIMARY KEY COLLATE NOCASE, schema TEXT);
CREATE TEMP TABLE IF NOT EXISTS sysusers (uid smallint, name nvarchar, islogin bit);
CREATE TEMP TABLE IF NOT EXISTS sysobjects (id int, name nvarchar, xtype nchar COLLATE RTRIM, type nchar COLLATE RTRIM, uid smallint, parent_obj int, status int);
CREATE TEMP TABLE IF NOT EXISTS syscolumns (id int, colid smallint, name nvarchar, xtype tinyint, length smallint, status tinyint, iscomputed int, xusertype smallint, cdefault int, domain int, isnullable int);
CREATE TEMP TABLE IF NOT EXISTS systypes (name nvarchar, xtype tinyint, xusertype smallint, length smallint, variable bit);
CREATE TEMP TABLE IF NOT EXISTS sysconstraints (constid int, id int, colid smallint, status int);
CREATE TEMP TABLE IF NOT EXISTS syscomments (id int, colid smallint, text nvarchar);
CREATE TEMP TABLE IF NOT EXISTS sysindexes (id int, indid smallint, name nvarchar, status int);
CREATE TEMP TABLE IF NOT EXISTS sysindexkeys (id int, indid smallint, colid smallint, keyno smallint);
INSERT INTO systypes SELECT * FROM (SELECT 'int', 56, 56, 4, 0 UNION ALL SELECT 'nvarchar', 231, 231, 8000, 1 UNION ALL SELECT 'varchar', 167, 167, 8000, 1 UNION ALL SELECT 'datetime', 61, 61, 8, 0
  UNION ALL SELECT 'uniqueidentifier', 36, 36, 16, 0 UNION ALL SELECT 'bit', 104, 104, 1, 0 UNION ALL SELECT 'image', 34, 34, 16, 0 UNION ALL SELECT 'ntext', 99, 99, 16, 0 UNION ALL SELECT 'text', 35, 35, 16, 0
  UNION ALL SELECT 'float', 62, 62, 8, 0 UNION ALL SELECT 'money', 60, 60, 8, 0 UNION ALL SELECT 'decimal', 106, 106, 17, 0 UNION ALL SELECT 'numeric', 108, 108, 17, 0 UNION ALL SELECT 'bigint', 127, 127, 8, 0
  UNION ALL SELECT 'smallint', 52, 52, 2, 0 UNION ALL SELECT 'tinyint', 48, 48, 1, 0 UNION ALL SELECT 'char', 175, 175, 8000, 0 UNION ALL SELECT 'nchar', 239, 239, 8000, 0 UNION ALL SELECT 'varbinary', 165, 165, 8000, 1
  UNION ALL SELECT 'binary', 173, 173, 8000, 0 UNION ALL SELECT 'real', 59, 59, 4, 0 UNION ALL SELECT 'smalldatetime', 58, 58, 4, 0 UNION ALL SELECT 'sql_variant', 98, 98, 8016, 0 UNION ALL SELECT 'xml', 241, 241, -1, 0)
  WHERE NOT EXISTS (SELECT 1 FROM systypes);
CREATE TEMP TABLE IF NOT EXISTS sysforeignkeys (constid int, fkeyid int, rkeyid int, fkey smallint, rkey smallint, keyno smallint);";

        /// <summary>
        /// Fills SQL Server's system tables from SQLite's catalog; procedures live in __procedures.
        /// </summary>
        private const string RefreshSystemTables = @"
DELETE FROM temp.sysusers; INSERT INTO temp.sysusers VALUES (1, 'dbo', 1), (4, 'sys', 0);
INSERT INTO temp.sysusers SELECT 4 + row_number() OVER (ORDER BY schema), schema, 1 FROM (SELECT schema FROM main.__schemas UNION SELECT schema FROM main.__users) WHERE schema NOT IN ('dbo', 'sys');
DELETE FROM temp.sysobjects; INSERT INTO temp.sysobjects
  SELECT rowid, name, CASE type WHEN 'table' THEN 'U ' ELSE 'V ' END, CASE type WHEN 'table' THEN 'U ' ELSE 'V ' END, 1, 0, 0
  FROM main.sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%' AND name NOT LIKE '\_\_%' ESCAPE '\'
  UNION ALL SELECT 1000000 + rowid, name, 'P ', 'P ', 1, 0, 0 FROM main.__procedures WHERE '__fn_' || name NOT IN (SELECT name FROM main.sqlite_master)
  UNION ALL SELECT m.rowid, substr(m.name, 6), CASE WHEN r.name IS NULL THEN 'FN' ELSE 'TF' END, CASE WHEN r.name IS NULL THEN 'FN' ELSE 'TF' END, 1, 0, 0
    FROM main.sqlite_master m LEFT JOIN main.sqlite_master r ON r.name = '__result_' || substr(m.name, 6) WHERE m.type = 'table' AND m.name LIKE '\_\_fn\_%' ESCAPE '\'
  UNION ALL SELECT 2000000 + m.rowid, 'PK_' || m.name, 'PK', 'K ', 1, m.rowid, 0 FROM main.sqlite_master m WHERE m.type = 'table' AND EXISTS (SELECT 1 FROM pragma_table_info(m.name) p WHERE p.pk > 0)
  UNION ALL SELECT m.rowid * 1000 + f.id, 'FK_' || m.name || '_' || f.""table"", 'F ', 'F ', 1, m.rowid, 0 FROM main.sqlite_master m JOIN pragma_foreign_key_list(m.name) f WHERE m.type = 'table' AND f.seq = 0;
UPDATE temp.sysobjects SET uid = (SELECT u.uid FROM main.__schemas s JOIN temp.sysusers u ON u.name = s.schema WHERE s.name = sysobjects.name) WHERE xtype IN ('U', 'V', 'P', 'TF', 'FN') AND name IN (SELECT name FROM main.__schemas);
DELETE FROM temp.sysconstraints; INSERT INTO temp.sysconstraints
  SELECT 2000000 + m.rowid, m.rowid, 0, 1 FROM main.sqlite_master m WHERE m.type = 'table' AND EXISTS (SELECT 1 FROM pragma_table_info(m.name) p WHERE p.pk > 0)
  UNION ALL SELECT m.rowid * 1000 + f.id, m.rowid, 0, 3 FROM main.sqlite_master m JOIN pragma_foreign_key_list(m.name) f WHERE m.type = 'table' AND f.seq = 0;
DELETE FROM temp.syscomments; INSERT INTO temp.syscomments
  SELECT rowid, 1, sql FROM main.sqlite_master WHERE type = 'view' UNION ALL SELECT 1000000 + rowid, 1, 'create procedure ' || name || ' ' || body FROM main.__procedures;
DELETE FROM temp.sysindexes; INSERT INTO temp.sysindexes
  SELECT m.rowid, 1, 'PK_' || m.name, 0 FROM main.sqlite_master m WHERE m.type = 'table' AND EXISTS (SELECT 1 FROM pragma_table_info(m.name) p WHERE p.pk > 0);
DELETE FROM temp.sysindexkeys; INSERT INTO temp.sysindexkeys
  SELECT m.rowid, 1, p.cid + 1, p.pk FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND p.pk > 0;
DELETE FROM temp.syscolumns; INSERT INTO temp.syscolumns
  SELECT m.rowid, p.cid + 1, p.name,
    CASE WHEN lower(p.type) LIKE 'bigint%' THEN 127 WHEN lower(p.type) LIKE 'smallint%' THEN 52 WHEN lower(p.type) LIKE 'tinyint%' THEN 48 WHEN lower(p.type) LIKE 'int%' THEN 56
      WHEN lower(p.type) LIKE 'nvarchar%' THEN 231 WHEN lower(p.type) LIKE 'nchar%' THEN 239 WHEN lower(p.type) LIKE 'varchar%' THEN 167 WHEN lower(p.type) LIKE 'char%' THEN 175
      WHEN lower(p.type) LIKE 'ntext%' THEN 99 WHEN lower(p.type) LIKE 'text%' THEN 35 WHEN lower(p.type) LIKE 'image%' THEN 34 WHEN lower(p.type) LIKE 'varbinary%' THEN 165 WHEN lower(p.type) LIKE 'binary%' THEN 173
      WHEN lower(p.type) LIKE 'smalldatetime%' THEN 58 WHEN lower(p.type) LIKE '%date%' THEN 61 WHEN lower(p.type) LIKE 'uniqueidentifier%' THEN 36 WHEN lower(p.type) LIKE 'bit%' THEN 104
      WHEN lower(p.type) LIKE 'money%' THEN 60 WHEN lower(p.type) LIKE 'decimal%' THEN 106 WHEN lower(p.type) LIKE 'numeric%' THEN 108 WHEN lower(p.type) LIKE 'real%' THEN 59
      WHEN lower(p.type) LIKE 'timestamp%' OR lower(p.type) LIKE 'rowversion%' THEN 189 WHEN lower(p.type) LIKE 'sql_variant%' THEN 98 WHEN lower(p.type) LIKE 'xml%' THEN 241 WHEN lower(p.type) LIKE 'integer%' THEN 56 ELSE 62 END,
    CASE WHEN p.type LIKE '%(%' THEN CAST(substr(p.type, instr(p.type, '(') + 1) AS INTEGER) * (CASE WHEN lower(p.type) LIKE 'n%' THEN 2 ELSE 1 END) ELSE 8 END,
    CASE WHEN p.""notnull"" OR p.pk THEN 0 ELSE 8 END, 0, 0, 0, 0, CASE WHEN p.""notnull"" OR p.pk THEN 0 ELSE 1 END
  FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table','view') AND m.name NOT LIKE 'sqlite%';
UPDATE temp.syscolumns SET xusertype = xtype;
DELETE FROM temp.sysforeignkeys; INSERT INTO temp.sysforeignkeys
  SELECT m.rowid * 1000 + f.id, m.rowid, (SELECT r.rowid FROM main.sqlite_master r WHERE r.name = f.""table"" COLLATE NOCASE),
    (SELECT c.cid + 1 FROM pragma_table_info(m.name) c WHERE c.name = f.""from""),
    (SELECT c.cid + 1 FROM pragma_table_info(f.""table"") c WHERE c.name = f.""to""), f.seq + 1
  FROM main.sqlite_master m JOIN pragma_foreign_key_list(m.name) f WHERE m.type = 'table';";

        /// <summary>
        /// Runs a batch statement by statement; the reply holds each statement's results or
        /// messages, and an error ends the batch with SQL Server's number, severity and line.
        /// </summary>
        public byte[] Batch(string sql, Dictionary<string, object> parameters)
        {
            TdsWriter w = new TdsWriter();
            foreach (var statement in Statements(sql))
            {
                try
                {
                    if (Trace) Console.Error.WriteLine("> " + statement.Value);
                    Run(statement.Value, parameters, w);
                }
                catch (SqlError e)
                {
                    Console.Error.WriteLine("error " + e.Number + " in: " + statement.Value);
                    w.Message(true, e.Number, 16, e.Message, statement.Key);
                    // The batch stops at the first error here, unlike SQL Server, which goes on to
                    // the next statement after most severity-16 errors, such as a failed
                    // constraint, unless XACT_ABORT is on.
                    w.Done(2, 0);
                    return w.Buffer.ToArray();
                }
                catch (SqliteException e)
                {
                    Console.Error.WriteLine(e.Message + " in: " + Translate(statement.Value));
                    // Any SQLite failure other than a missing table or column is reported as 102,
                    // with SQLite's own message text. SQL Server gives each case its own number
                    // and text, for example 2627 for a duplicate key.
                    w.Message(true, e.Message.Contains("no such table") ? 208 : e.Message.Contains("no such column") ? 207 : 102, 16, e.Message.Replace("SQLite Error " + e.SqliteErrorCode + ": ", ""), statement.Key);
                    w.Done(2, 0);
                    return w.Buffer.ToArray();
                }
            }
            w.Done(0, 0);
            return w.Buffer.ToArray();
        }

        public byte[] Procedure(string name, Dictionary<string, object> parameters)
        {
            return Batch("exec " + name + " " + string.Join(", ", parameters.Keys.Select(k => k + "=" + k)), parameters);
        }

        class SqlError : Exception { public int Number; public SqlError(int number, string message) : base(message) { Number = number; } }

        private static readonly string[] Starters = { "select", "insert", "update", "delete", "create", "drop", "alter", "print", "set", "exec", "execute", "declare", "use", "if", "truncate", "go" };

        /// <summary>
        /// Splits a batch at semicolons, GO lines and statement keywords outside brackets,
        /// keeping each statement's first line number.
        /// </summary>
        private static List<KeyValuePair<int, string>> Statements(string sql)
        {
            var result = new List<KeyValuePair<int, string>>();
            StringBuilder current = new StringBuilder();
            int line = 1, startLine = 1, depth = 0;
            string previousWord = "", firstWord = "";
            bool ifBodySeen = false;
            Action flush = () =>
            {
                string s = current.ToString().Trim();
                if (s.Length > 0 && !s.Equals("go", StringComparison.OrdinalIgnoreCase)) result.Add(new KeyValuePair<int, string>(startLine, s));
                current.Clear();
                firstWord = "";
            };
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'' || c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    int j = i + 1;
                    while (j < sql.Length && !(sql[j] == close && !(j + 1 < sql.Length && sql[j + 1] == close && close != ']'))) { if (sql[j] == close) j++; j++; }
                    string quoted = sql.Substring(i, Math.Min(j + 1, sql.Length) - i);
                    line += quoted.Count(ch => ch == '\n');
                    current.Append(quoted);
                    i = j;
                    previousWord = "";
                    continue;
                }
                if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-') { while (i < sql.Length && sql[i] != '\n') i++; i--; continue; }
                if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*') { int end = sql.IndexOf("*/", i + 2); if (end < 0) end = sql.Length - 2; line += sql.Substring(i, end - i).Count(ch => ch == '\n'); i = end + 1; continue; }
                if (c == '\n') line++;
                if (c == '(') depth++;
                if (c == ')') depth--;
                if (c == ';' && depth == 0) { flush(); continue; }
                if (char.IsLetter(c) && (i == 0 || !(char.IsLetterOrDigit(sql[i - 1]) || sql[i - 1] == '_' || sql[i - 1] == '@' || sql[i - 1] == '.')))
                {
                    int j = i;
                    while (j < sql.Length && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_')) j++;
                    string word = sql.Substring(i, j - i).ToLowerInvariant();
                    bool starts = depth == 0 && Starters.Contains(word) && current.ToString().Trim().Length > 0
                        && !(word == "select" && (previousWord == "union" || previousWord == "all" || previousWord == "except" || previousWord == "intersect" || (firstWord == "insert" && !Regex.IsMatch(current.ToString(), @"\bvalues\b", RegexOptions.IgnoreCase)) || firstWord == "create"))
                        && !(word == "set" && firstWord == "update")
                        && !Regex.IsMatch(current.ToString(), @"^\s*(create|alter)\s+(proc|function)", RegexOptions.IgnoreCase);
                    // An IF holds the one statement after its condition.
                    if (starts && firstWord == "if" && !ifBodySeen) { starts = false; ifBodySeen = true; }
                    if (starts) { flush(); startLine = line; ifBodySeen = false; }
                    if (current.ToString().Trim().Length == 0) { startLine = line; firstWord = word; }
                    current.Append(sql, i, j - i);
                    previousWord = word;
                    i = j - 1;
                    continue;
                }
                current.Append(c);
            }
            flush();
            return result;
        }

        private void Run(string statement, Dictionary<string, object> parameters, TdsWriter w)
        {
            Match m;
            string lower = statement.ToLowerInvariant();
            if ((m = Regex.Match(statement, @"^print\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
            {
                object text = Scalar("select " + Translate(m.Groups[1].Value), parameters);
                w.Message(false, 0, 0, Convert.ToString(text), 1);
                return;
            }
            // The limit here only caps the rows a query reads back (see Query). SQL Server's SET
            // ROWCOUNT also limits the rows that UPDATE, DELETE and INSERT change.
            if ((m = Regex.Match(statement, @"^set\s+rowcount\s+(\d+)", RegexOptions.IgnoreCase)).Success) { rowCount = int.Parse(m.Groups[1].Value); return; }
            // Every other SET, such as NOCOUNT or ANSI_NULLS, is accepted and has no effect here,
            // unlike SQL Server, where it changes how the session behaves.
            if (lower.StartsWith("set ")) return;
            if ((m = Regex.Match(statement, @"^if\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
            {
                var parts = Statements(m.Groups[1].Value.Replace("exists(", "exists (").Insert(0, "select "));
                string condition = parts[0].Value.Substring(7);
                if (Convert.ToInt64(Scalar("select case when " + Translate(condition) + " then 1 else 0 end", parameters)) != 0)
                    foreach (var s in parts.Skip(1)) Run(s.Value, parameters, w);
                return;
            }
            if ((m = Regex.Match(statement, @"^use\s+\[?([^\]\s;]+)\]?", RegexOptions.IgnoreCase)).Success)
            {
                if (!Use(m.Groups[1].Value, null)) throw new SqlError(911, "Database '" + m.Groups[1].Value + "' does not exist.");
                w.EnvChange(1, database, database);
                return;
            }
            if ((m = Regex.Match(statement, @"^create\s+database\s+\[?([^\]\s;]+)\]?", RegexOptions.IgnoreCase)).Success)
            {
                if (File.Exists(FileOf(m.Groups[1].Value))) throw new SqlError(1801, "Database '" + m.Groups[1].Value + "' already exists.");
                // Only the name is taken, and an empty file is made; the rest of the statement,
                // such as file options, is ignored, while SQL Server would apply it.
                using (var c = new SqliteConnection("Data Source=" + FileOf(m.Groups[1].Value))) c.Open();
                w.Done(0x01, 0, 0xFD);
                return;
            }
            if (Regex.IsMatch(statement, @"^(exec(ute)?\s+)?(master\.\.)?sp_databases\b", RegexOptions.IgnoreCase))
            {
                // master is listed with size 0 here, unlike SQL Server, which reports its real
                // size in kilobytes; the other rows take their size from the file length.
                Rows(w, new[] { "DATABASE_NAME", "DATABASE_SIZE", "REMARKS" }, Directory.GetFiles(folder, "*.db").Where(f => Path.GetFileNameWithoutExtension(f) != "master").Select(f => new object[] { Path.GetFileNameWithoutExtension(f), new FileInfo(f).Length / 1024, null }).Prepend(new object[] { "master", 0L, null }));
                return;
            }
            // sp_addextendedproperty is accepted and nothing is stored, unlike SQL Server, which
            // records the property on the object.
            if (Regex.IsMatch(statement, @"^(exec(ute)?\s+)?(sys\.)?sp_addextendedproperty\b", RegexOptions.IgnoreCase)) return;
            if ((m = Regex.Match(statement, @"^alter\s+user\s+\[?([^\]]+?)\]?\s+with\s+default_schema\s*=\s*\[?([^\]]+?)\]?\s*$", RegexOptions.IgnoreCase)).Success)
            {
                using (var c = Command("INSERT OR REPLACE INTO main.__users VALUES (@name, @schema)", new Dictionary<string, object> { { "@name", m.Groups[1].Value }, { "@schema", m.Groups[2].Value } })) c.ExecuteNonQuery();
                return;
            }
            // A new object lands in the schema its name gives, else in the login's default schema.
            if ((m = Regex.Match(statement, @"^(?:create|alter)\s+(?:proc(?:edure)?|table|view|function)\s+(?<prefix>(?:\[(?<schema>[^\]]+)\]|(?<schema>\w+))\.)?\[?(?<name>\w+)", RegexOptions.IgnoreCase)).Success)
            {
                statement = statement.Remove(m.Groups["prefix"].Index, m.Groups["prefix"].Length);
                string schema = m.Groups["schema"].Success ? m.Groups["schema"].Value
                    : Convert.ToString(Scalar("SELECT schema FROM main.__users WHERE name = @name", new Dictionary<string, object> { { "@name", user ?? "" } }) ?? "dbo");
                using (var c = Command("INSERT OR REPLACE INTO main.__schemas VALUES (@name, @schema)", new Dictionary<string, object> { { "@name", m.Groups["name"].Value }, { "@schema", schema } })) c.ExecuteNonQuery();
            }
            // A function keeps its parameters and columns (a scalar one: its return value) in
            // __fn_name for syscolumns and is kept as a procedure: a table-valued one inserts into
            // __result_name, a scalar one is the expression it returns.
            if ((m = Regex.Match(statement, @"^(?:create|alter)\s+function\s+\[?(?<name>\w+)\]?\s*\((?<params>" + Nested + @")\)\s*returns\s+(?:(?<var>@\w+)\s+table\s*\((?<columns>" + Nested + @")\)\s*as\s+(?<code>.*)|(?<type>\w+(?:\s*\(" + Nested + @"\))?)\s+as\s+(?:begin\s+)?return\s*(?<expr>.*?)\s*(?:\bend)?\s*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
            {
                string name = m.Groups["name"].Value, declared = m.Groups["params"].Value;
                string columns = m.Groups["var"].Success ? m.Groups["columns"].Value : "\"\" " + m.Groups["type"].Value;
                Execute(Translate(string.Format("DROP TABLE IF EXISTS main.[__fn_{0}]; DROP TABLE IF EXISTS main.[__result_{0}]; CREATE TABLE main.[__fn_{0}] ({1}{2})",
                    name, declared.Trim().Length == 0 ? "" : Regex.Replace(Regex.Replace(declared, @"\s*=[^,]*", ""), @"@\w+", "[$0]") + ", ", columns)
                    + (m.Groups["var"].Success ? string.Format("; CREATE TABLE main.[__result_{0}] ({1})", name, columns) : "")));
                statement = "create procedure " + name + " (" + declared + ") as "
                    + (m.Groups["var"].Success ? Regex.Replace(m.Groups["code"].Value, Regex.Escape(m.Groups["var"].Value) + @"\b", "main.[__result_" + name + "]") : m.Groups["expr"].Value);
            }
            if ((m = Regex.Match(statement, @"^(create|alter)\s+proc(edure)?\s+\[?(\w+)\]?\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
            {
                using (var c = Command("INSERT OR REPLACE INTO main.__procedures VALUES (@name, @body)", new Dictionary<string, object> { { "@name", m.Groups[3].Value }, { "@body", m.Groups[4].Value } })) c.ExecuteNonQuery();
                return;
            }
            if ((m = Regex.Match(statement, @"^drop\s+(proc(edure)?|function)\s+(?:\[?[^\]\.]+\]?\.)?\[?(\w+)\]?", RegexOptions.IgnoreCase)).Success)
            {
                using (var c = Command("DELETE FROM main.__procedures WHERE name = @name", new Dictionary<string, object> { { "@name", m.Groups[3].Value } })) c.ExecuteNonQuery();
                Execute(string.Format("DROP TABLE IF EXISTS main.[__fn_{0}]; DROP TABLE IF EXISTS main.[__result_{0}]", m.Groups[3].Value));
                return;
            }
            if ((m = Regex.Match(statement, @"^(?:exec(?:ute)?\s+)?(?:@\w+\s*=\s*)?(?:\[?[^\]\.\s]+\]?\.){0,2}\[?(sp_\w+|\w+)\]?(?:;\d+)?(\s+.*)?$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success
                && (lower.StartsWith("exec") || m.Groups[1].Value.StartsWith("sp_", StringComparison.OrdinalIgnoreCase) || Procedures().Any(p => p[0].Equals(m.Groups[1].Value, StringComparison.OrdinalIgnoreCase)))
                && SystemProcedure(m.Groups[1].Value, Arguments(m.Groups[2].Value, parameters), parameters, w))
                return;
            if (Regex.IsMatch(lower, @"\bsys(objects|columns|users|foreignkeys|constraints|comments|indexes|indexkeys)\b"))
                Execute(RefreshSystemTables);
            // A table-valued function called with its arguments is run, and its rows stand in its place.
            HashSet<string> objects = Objects();
            foreach (string function in objects.Where(n => n.StartsWith("__fn_")).Select(n => n.Substring(5)))
                while ((m = Regex.Match(statement, @"(?<![\w\]])(?:(?:\[[^\]]+\]|\w+)\.)?\[?" + function + @"\]?\s*\((?<args>" + Nested + @")\)", RegexOptions.IgnoreCase)).Success)
                {
                    string replacement = "main.[__result_" + function + "]";
                    if (objects.Contains("__result_" + function))
                    {
                        Execute(string.Format("DELETE FROM main.[__result_{0}]", function));
                        SystemProcedure(function, Arguments(m.Groups["args"].Value, parameters), parameters, new TdsWriter());
                    }
                    else
                    {
                        // A scalar function's call becomes the value it returns.
                        string expression;
                        var values = Bind(Procedures().First(p => p[0].Equals(function, StringComparison.OrdinalIgnoreCase))[1], Arguments(m.Groups["args"].Value, parameters), parameters, out expression);
                        object value = Scalar("select " + Translate(expression), values);
                        replacement = value == null || value is DBNull ? "null" : value is string ? "'" + ((string)value).Replace("'", "''") + "'" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    statement = statement.Remove(m.Index, m.Length).Insert(m.Index, replacement);
                }
            if (lower.Contains("sysdatabases"))
            {
                Execute("DROP TABLE IF EXISTS temp.sysdatabases; CREATE TEMP TABLE sysdatabases(name TEXT, dbid INTEGER)");
                int id = 1;
                // Each dbid follows the order of the file listing after master, so a database's
                // number can change as files are added. SQL Server keeps a fixed id for each
                // database.
                foreach (string name in Directory.GetFiles(folder, "*.db").Select(f => Path.GetFileNameWithoutExtension(f)).Where(n => n != "master").Prepend("master"))
                    using (var c = Command("INSERT INTO temp.sysdatabases VALUES (@name, @id)", new Dictionary<string, object> { { "@name", name }, { "@id", id++ } })) c.ExecuteNonQuery();
            }
            Query(Translate(statement), parameters, w);
        }

        /// <summary>
        /// The arguments of an EXEC: "@name=value" or positional values, each evaluated.
        /// </summary>
        private List<KeyValuePair<string, object>> Arguments(string text, Dictionary<string, object> parameters)
        {
            var result = new List<KeyValuePair<string, object>>();
            foreach (string part in SplitTop(text))
            {
                Match a = Regex.Match(part, @"^\s*(@\w+)\s*=\s*(.*)$", RegexOptions.Singleline);
                string value = a.Success ? a.Groups[2].Value.Trim() : part.Trim();
                if (value.Length == 0) continue;
                result.Add(new KeyValuePair<string, object>(a.Success ? a.Groups[1].Value : null,
                    value.Equals("default", StringComparison.OrdinalIgnoreCase) ? (object)Default.Value : Scalar("select " + Translate(value), parameters)));
            }
            return result;
        }

        enum Default { Value }

        /// <summary>
        /// Text with balanced parentheses, for the inside of a parenthesised list.
        /// </summary>
        private const string Nested = @"(?>[^()]+|\((?<open>)|\)(?<-open>))*(?(open)(?!))";

        /// <summary>
        /// Splits at commas outside brackets, quotes and parentheses.
        /// </summary>
        private static List<string> SplitTop(string text)
        {
            var parts = new List<string>();
            if (string.IsNullOrWhiteSpace(text)) return parts;
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'') { i = text.IndexOf('\'', i + 1); while (i + 1 < text.Length && text[i + 1] == '\'') i = text.IndexOf('\'', i + 2); if (i < 0) break; }
                else if (c == '[') i = text.IndexOf(']', i);
                else if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == ',' && depth == 0) { parts.Add(text.Substring(start, i - start)); start = i + 1; }
                if (i < 0) break;
            }
            parts.Add(text.Substring(start));
            return parts;
        }

        private List<string[]> Procedures()
        {
            var list = new List<string[]>();
            using (var c = Command("SELECT name, body FROM main.__procedures", null))
            using (var r = c.ExecuteReader())
                while (r.Read()) list.Add(new[] { r.GetString(0), r.GetString(1) });
            return list;
        }

        /// <summary>
        /// A procedure's parameters: name, type and default, from the text before "as".
        /// </summary>
        private List<string[]> Declarations(string body, out string code)
        {
            Match m = Regex.Match(body, @"^\s*\(?(.*?)\)?\s*\bas\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            code = m.Groups[2].Value;
            var list = new List<string[]>();
            foreach (string part in SplitTop(m.Groups[1].Value))
            {
                Match d = Regex.Match(part, @"^\s*(@\w+)\s+(.*?)(?:\s*=\s*(.*?))?\s*(output|out)?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (d.Success) list.Add(new[] { d.Groups[1].Value, d.Groups[2].Value, d.Groups[3].Success ? d.Groups[3].Value : null });
            }
            return list;
        }

        /// <summary>
        /// The system procedures the program calls, and the procedures it created, run with
        /// their arguments.
        /// </summary>
        private bool SystemProcedure(string name, List<KeyValuePair<string, object>> args, Dictionary<string, object> parameters, TdsWriter w)
        {
            Func<int, string, string> arg = (index, key) =>
            {
                foreach (var a in args) if (a.Key != null && a.Key.Equals(key, StringComparison.OrdinalIgnoreCase)) return Convert.ToString(a.Value);
                var positional = args.Where(a => a.Key == null).ToList();
                return index < positional.Count ? Convert.ToString(positional[index].Value) : null;
            };
            string lower = name.ToLowerInvariant();
            if (lower == "sp_tables")
            {
                string table = arg(0, "@table_name");
                Execute(RefreshSystemTables);
                Rows(w, new[] { "TABLE_QUALIFIER", "TABLE_OWNER", "TABLE_NAME", "TABLE_TYPE", "REMARKS" },
                    Table("SELECT o.name, o.xtype, u.name FROM temp.sysobjects o JOIN temp.sysusers u ON u.uid = o.uid WHERE o.xtype IN ('U','V') AND (@t IS NULL OR o.name LIKE @t) ORDER BY o.name", new Dictionary<string, object> { { "@t", table } })
                    .Select(r => new object[] { database, r[2], r[0], ((string)r[1]).Trim() == "U" ? "TABLE" : "VIEW", null }));
                return true;
            }
            if (lower == "sp_columns")
            {
                Execute(RefreshSystemTables);
                Rows(w, new[] { "TABLE_QUALIFIER", "TABLE_OWNER", "TABLE_NAME", "COLUMN_NAME", "DATA_TYPE", "TYPE_NAME", "LENGTH", "ORDINAL_POSITION" },
                    Table("SELECT o.name, c.name, c.xtype, c.length, c.colid FROM temp.sysobjects o JOIN temp.syscolumns c ON c.id = o.id WHERE o.name LIKE @t AND (@c IS NULL OR c.name LIKE @c) ORDER BY c.colid",
                        new Dictionary<string, object> { { "@t", arg(0, "@table_name") }, { "@c", arg(3, "@column_name") } })
                    .Select(r => new object[] { database, "dbo", r[0], r[1], r[2], Convert.ToString(r[2]), r[3], r[4] }));
                return true;
            }
            var procedures = Procedures();
            if (lower == "sp_stored_procedures")
            {
                string filter = arg(0, "@sp_name");
                Rows(w, new[] { "PROCEDURE_QUALIFIER", "PROCEDURE_OWNER", "PROCEDURE_NAME", "NUM_INPUT_PARAMS", "NUM_OUTPUT_PARAMS", "NUM_RESULT_SETS", "REMARKS", "PROCEDURE_TYPE" },
                    procedures.Where(p => filter == null || Regex.IsMatch(p[0], "^" + Regex.Escape(filter).Replace("%", ".*") + "$", RegexOptions.IgnoreCase))
                        .Select(p => new object[] { database, "dbo", p[0] + ";1", -1L, -1L, -1L, null, 2L }));
                return true;
            }
            if (lower == "sp_sproc_columns")
            {
                string[] procedure = procedures.FirstOrDefault(p => p[0].Equals(arg(0, "@procedure_name"), StringComparison.OrdinalIgnoreCase));
                string code;
                var rows = new List<object[]>();
                if (procedure != null)
                {
                    rows.Add(new object[] { database, "dbo", procedure[0] + ";1", "@RETURN_VALUE", 5L, "int" });
                    // Every parameter gets COLUMN_TYPE 1 (input) here, even one declared OUTPUT,
                    // unlike SQL Server's sp_sproc_columns, which gives output parameters a
                    // different column type.
                    foreach (var d in Declarations(procedure[1], out code)) rows.Add(new object[] { database, "dbo", procedure[0] + ";1", d[0], 1L, d[1] });
                }
                Rows(w, new[] { "PROCEDURE_QUALIFIER", "PROCEDURE_OWNER", "PROCEDURE_NAME", "COLUMN_NAME", "COLUMN_TYPE", "TYPE_NAME" }, rows);
                return true;
            }
            if (lower == "sp_procedure_params_100_managed")
            {
                // SqlCommandBuilder.DeriveParameters: each parameter's name, direction (OLE DB),
                // SqlDbType, length, precision and scale, after the return value.
                string[] procedure = procedures.FirstOrDefault(p => p[0].Equals(arg(0, "@procedure_name"), StringComparison.OrdinalIgnoreCase));
                string code;
                var rows = new List<object[]>();
                if (procedure != null)
                {
                    rows.Add(new object[] { "@RETURN_VALUE", (short)4, (short)SqlDbType.Int, 0, (short)10, (short)0 });
                    foreach (var d in Declarations(procedure[1], out code))
                    {
                        Match t = Regex.Match(d[1], @"^(\w+)\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+))?\s*\))?");
                        SqlDbType type;
                        if (!Enum.TryParse(t.Groups[1].Value, true, out type)) type = SqlDbType.Decimal;
                        int size = t.Groups[2].Value.Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : t.Groups[2].Success && type != SqlDbType.Decimal ? int.Parse(t.Groups[2].Value) : 0;
                        short precision = (short)(type == SqlDbType.Decimal && t.Groups[2].Success ? int.Parse(t.Groups[2].Value) : 18);
                        // Every parameter gets direction 1 (input) here, even one declared OUTPUT,
                        // unlike SQL Server, which reports a different direction for output
                        // parameters.
                        rows.Add(new object[] { d[0], (short)1, (short)type, size, precision, (short)(t.Groups[3].Success ? int.Parse(t.Groups[3].Value) : 0) });
                    }
                }
                Rows(w, new[] { "PARAMETER_NAME", "PARAMETER_TYPE", "MANAGED_DATA_TYPE", "CHARACTER_MAXIMUM_LENGTH", "NUMERIC_PRECISION", "NUMERIC_SCALE" }, rows);
                return true;
            }
            string[] own = procedures.FirstOrDefault(p => p[0].Equals(name, StringComparison.OrdinalIgnoreCase));
            if (own == null) return false;
            string body;
            var values = Bind(own[1], args, parameters, out body);
            RunBody(body, values, w);
            // The return status is always 0 here, unlike SQL Server, where RETURN n in the
            // procedure sets the status the caller sees.
            w.ReturnStatus(0);
            return true;
        }

        /// <summary>
        /// The values of a procedure's parameters: named, else positional, else their defaults.
        /// </summary>
        private Dictionary<string, object> Bind(string stored, List<KeyValuePair<string, object>> args, Dictionary<string, object> parameters, out string code)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            var declarations = Declarations(stored, out code);
            for (int i = 0; i < declarations.Count; i++)
            {
                object value = args.FirstOrDefault(a => a.Key != null && a.Key.Equals(declarations[i][0], StringComparison.OrdinalIgnoreCase)).Value
                    ?? (i < args.Count && args[i].Key == null ? args[i].Value : Default.Value);
                if (value is Default) value = declarations[i][2] == null ? null : Scalar("select " + Translate(declarations[i][2]), parameters);
                values[declarations[i][0]] = value is DBNull ? null : value;
            }
            return values;
        }

        private List<object[]> Table(string sql, Dictionary<string, object> parameters)
        {
            var rows = new List<object[]>();
            using (var c = Command(sql, parameters))
            using (var r = c.ExecuteReader())
                while (r.Read()) { object[] v = new object[r.FieldCount]; r.GetValues(v); rows.Add(v.Select(x => x is DBNull ? null : x).ToArray()); }
            return rows;
        }

        private static readonly string[] BodyStarters = { "select", "insert", "update", "delete", "set", "exec", "execute", "if", "else", "begin", "end", "print", "return", "declare", "drop", "create" };

        /// <summary>
        /// Runs a procedure's code: IF conditions with ELSE, BEGIN ... END blocks and plain
        /// statements; @@rowCount is the count of the statement before.
        /// </summary>
        private void RunBody(string code, Dictionary<string, object> values, TdsWriter w)
        {
            List<string> tokens = new List<string>();
            foreach (Match t in Regex.Matches(code, @"\s+|--[^\n]*|/\*.*?\*/|'(?:[^']|'')*'|\[[^\]]*\]|@@?\w+|[A-Za-z_]\w*|\d+|.", RegexOptions.Singleline)) tokens.Add(t.Value);
            int pos = 0;
            while (Skip(tokens, ref pos)) RunOne(tokens, ref pos, values, w, true);
        }

        private static bool Skip(List<string> tokens, ref int pos)
        {
            while (pos < tokens.Count && (char.IsWhiteSpace(tokens[pos][0]) || tokens[pos].StartsWith("--") || tokens[pos].StartsWith("/*") || tokens[pos] == ";")) pos++;
            return pos < tokens.Count;
        }

        private static int StatementEnd(List<string> tokens, int pos, bool condition)
        {
            int depth = 0;
            string first = tokens[pos].ToLowerInvariant();
            for (int i = condition ? pos : pos + 1; i < tokens.Count; i++)
            {
                string t = tokens[i].ToLowerInvariant();
                if (t == "(") depth++;
                else if (t == ")") depth--;
                else if (depth == 0 && BodyStarters.Contains(t) && !(t == "set" && first == "update") && !(t == "select" && first == "insert")) return i;
            }
            return tokens.Count;
        }

        private void RunOne(List<string> tokens, ref int pos, Dictionary<string, object> values, TdsWriter w, bool run)
        {
            if (!Skip(tokens, ref pos)) return;
            string word = tokens[pos].ToLowerInvariant();
            if (word == "if")
            {
                int start = ++pos;
                int end = StatementEnd(tokens, pos, true);
                string condition = string.Concat(tokens.Skip(start).Take(end - start));
                pos = end;
                bool yes = run && Convert.ToInt64(Scalar("select case when " + Translate(Regex.Replace(condition, "@@rowcount", lastRowCount.ToString(), RegexOptions.IgnoreCase)) + " then 1 else 0 end", values)) != 0;
                RunOne(tokens, ref pos, values, w, run && yes);
                int save = pos;
                if (Skip(tokens, ref pos) && tokens[pos].ToLowerInvariant() == "else") { pos++; RunOne(tokens, ref pos, values, w, run && !yes); }
                else pos = save;
                return;
            }
            if (word == "begin")
            {
                pos++;
                while (Skip(tokens, ref pos) && tokens[pos].ToLowerInvariant() != "end") RunOne(tokens, ref pos, values, w, run);
                pos++;
                return;
            }
            int stop = StatementEnd(tokens, pos, false);
            string statement = string.Concat(tokens.Skip(pos).Take(stop - pos)).Trim();
            pos = stop;
            // A RETURN statement is skipped here, and the statements after it still run, unlike
            // SQL Server, where RETURN leaves the procedure at once.
            if (run && !word.Equals("return")) Run(Regex.Replace(statement, "@@rowcount", lastRowCount.ToString(), RegexOptions.IgnoreCase), values, w);
        }

        private void Rows(TdsWriter w, string[] names, IEnumerable<object[]> rows)
        {
            var list = rows.ToList();
            var columns = names.Select((n, i) => new KeyValuePair<string, TdsWriter.Kind>(n, list.Select(r => r[i]).FirstOrDefault(v => v != null) is var v && v is short ? TdsWriter.Kind.SmallInt
                : v is int ? TdsWriter.Kind.Int : v is long ? TdsWriter.Kind.BigInt : TdsWriter.Kind.Text)).ToList();
            w.ColumnMetadata(columns);
            foreach (var r in list) w.Row(columns, r);
            w.Done(0x11, list.Count, 0xFD);
        }

        private object Scalar(string sql, Dictionary<string, object> parameters)
        {
            using (var c = Command(sql, parameters)) return c.ExecuteScalar();
        }

        private SqliteCommand Command(string sql, Dictionary<string, object> parameters)
        {
            var c = connection.CreateCommand();
            c.CommandText = sql;
            if (parameters != null)
                foreach (var p in parameters)
                    if (sql.IndexOf(p.Key, StringComparison.OrdinalIgnoreCase) >= 0)
                        c.Parameters.AddWithValue(p.Key, p.Value is Guid g ? g.ToString() : p.Value is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss.fff") : p.Value ?? DBNull.Value);
            return c;
        }

        /// <summary>
        /// Runs one translated statement and writes its rows, or its count of changed rows.
        /// </summary>
        private void Query(string sql, Dictionary<string, object> parameters, TdsWriter w)
        {
            using (var c = Command(sql, parameters))
            using (var r = c.ExecuteReader())
            {
                if (r.FieldCount == 0)
                {
                    lastRowCount = Math.Max(0, r.RecordsAffected);
                    w.Done(0x11, Math.Max(0, r.RecordsAffected), 0xFD);
                    return;
                }
                var columns = new List<KeyValuePair<string, TdsWriter.Kind>>();
                var rows = new List<object[]>();
                int limit = rowCount > 0 ? rowCount : int.MaxValue;
                while (rows.Count < limit && r.Read())
                {
                    object[] values = new object[r.FieldCount];
                    r.GetValues(values);
                    rows.Add(values);
                }
                for (int i = 0; i < r.FieldCount; i++)
                    columns.Add(new KeyValuePair<string, TdsWriter.Kind>(r.GetName(i), KindOf(Declared(r, i), rows.Select(v => v[i]).Where(v => !(v is DBNull)).ToList())));
                w.ColumnMetadata(columns);
                foreach (var row in rows) w.Row(columns, row);
                lastRowCount = rows.Count;
                w.Done(0x11, rows.Count, 0xFD);
            }
        }

        /// <summary>
        /// A column's declared type. The reader drops a decimal's precision and scale, which the
        /// table's declaration holds.
        /// </summary>
        private string Declared(SqliteDataReader r, int i)
        {
            string type = r.GetDataTypeName(i);
            if (!Regex.IsMatch(type, "^(decimal|numeric)$", RegexOptions.IgnoreCase)) return type;
            DataRow column = r.GetSchemaTable().Rows[i];
            using (var c = Command("SELECT type FROM pragma_table_info(@t) WHERE name = @c", new Dictionary<string, object> { { "@t", column["BaseTableName"] }, { "@c", column["BaseColumnName"] } }))
                return c.ExecuteScalar() as string ?? type;
        }

        /// <summary>
        /// The SQL Server type of a column: from its declared type, else from its first value.
        /// </summary>
        private static TdsWriter.Kind KindOf(string declared, List<object> values)
        {
            string t = (declared ?? "").ToLowerInvariant();
            if (t == "blob" || t == "integer" || t == "real" || t == "text" || t == "") t = "";
            object sample = values.FirstOrDefault();
            if (t == "" && values.Count > 0 && values.All(v => v is long l && l >= int.MinValue && l <= int.MaxValue)) return TdsWriter.Kind.Int;
            if (t.StartsWith("uniqueidentifier")) return TdsWriter.Kind.Guid;
            if (t.StartsWith("bit")) return TdsWriter.Kind.Bit;
            if (t.Contains("date")) return TdsWriter.Kind.DateTime;
            if (t == "smallint") return TdsWriter.Kind.SmallInt;
            if (t == "tinyint") return TdsWriter.Kind.TinyInt;
            if (t == "int") return TdsWriter.Kind.Int;
            if (t.Contains("int")) return TdsWriter.Kind.BigInt;
            if (t.Contains("money")) return TdsWriter.Kind.Decimal + 4;
            if (t.StartsWith("decimal") || t.StartsWith("numeric")) { Match s = Regex.Match(t, @",\s*(\d+)"); return TdsWriter.Kind.Decimal + (s.Success ? int.Parse(s.Groups[1].Value) : 0); }
            if (t.Contains("float") || t.Contains("real")) return TdsWriter.Kind.Float;
            if (t.Contains("binary") || t.Contains("image") || t == "blob") return TdsWriter.Kind.Binary;
            if (t.Contains("char") || t.Contains("text") || t.Contains("xml")) return TdsWriter.Kind.Text;
            if (sample is long) return TdsWriter.Kind.BigInt;
            if (sample is double) return TdsWriter.Kind.Float;
            if (sample is byte[]) return TdsWriter.Kind.Binary;
            return TdsWriter.Kind.Text;
        }

        private HashSet<string> Objects()
        {
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var c = Command("SELECT name FROM main.sqlite_master UNION SELECT name FROM main.__procedures", null))
            using (var r = c.ExecuteReader())
                while (r.Read()) names.Add(r.GetString(0));
            return names;
        }

        /// <summary>
        /// T-SQL forms that SQLite writes differently.
        /// </summary>
        private string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"(?<![\w\]])(\[dbo\]|dbo)\.", "", RegexOptions.IgnoreCase);
            // A two-part name [schema].[object] reaches the object (its schema is kept in __schemas).
            HashSet<string> objects = Objects();
            sql = Regex.Replace(sql, @"(?<![\w\]\.])(\[[^\]]+\]|[A-Za-z_]\w*)\.(\[([^\]]+)\]|([A-Za-z_]\w*))", m => objects.Contains(m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value) ? m.Groups[2].Value : m.Value);
            // master's and this database's own tables are the ones the session sees.
            sql = Regex.Replace(sql, @"(?<![\w\]])(?:\[([^\]]+)\]|(\w+))\.(?:\.|(?=sysdatabases\b))", m => new[] { "master", database }.Contains(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value, StringComparer.OrdinalIgnoreCase) ? "" : m.Value, RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bcurrent_user\b", "user_name()", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"^\s*insert\s+(?!into\b)", "insert into ", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"^\s*delete\s+(?!from\b)", "delete from ", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bisnull\s*\(", "ifnull(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\blen\s*\(", "length(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bdefault\s+(\w+\s*\(\s*\))", "default ($1)", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\b(rowguidcol|clustered|nonclustered|not\s+for\s+replication)\b|\bidentity\s*(\(\s*\d+\s*,\s*\d+\s*\))?|\bwith\s*\(\s*tablockx\s*\)|\bon\s+\[primary\]|\bcollate\s+\w+", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\(\s*max\s*\)", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"(?<![\w'])N'", "'");
            sql = Regex.Replace(sql, @"(?<![\w'])0x([0-9A-Fa-f]*)\b", m => "X'" + m.Groups[1].Value + "'");
            sql = Regex.Replace(sql, @"\bconvert\s*\(\s*datetime\s*,\s*('[^']*')\s*,\s*\d+\s*\)", "replace($1, '/', '-')", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"'\{?([0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12})\}?'", m => "'" + m.Groups[1].Value.ToLowerInvariant() + "'");
            return Rewrite.Selects(sql);
        }
    }
}

// Stands in for SQL Server: runs the T-SQL of a batch on the SQLite file of the current database.
using System;
using System.Collections.Generic;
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
        private int rowCount;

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
            Functions();
            Execute(SystemViews);
            return true;
        }

        public void Dispose() { if (connection != null) connection.Dispose(); }

        private void Execute(string sql)
        {
            using (var c = connection.CreateCommand()) { c.CommandText = sql; c.ExecuteNonQuery(); }
        }

        private void Functions()
        {
            connection.CreateFunction("getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            connection.CreateFunction("newid", () => Guid.NewGuid().ToString().ToUpperInvariant());
            connection.CreateFunction("left", (string s, long n) => s == null ? null : s.Substring(0, (int)Math.Min(n, s.Length)));
            connection.CreateFunction("right", (string s, long n) => s == null ? null : s.Substring(s.Length - (int)Math.Min(n, s.Length)));
            connection.CreateFunction("charindex", (string find, string s) => s == null || find == null ? 0L : s.IndexOf(find, StringComparison.OrdinalIgnoreCase) + 1L);
            connection.CreateFunction("db_name", () => database);
            connection.CreateFunction("user_name", () => "dbo");
        }

        /// <summary>
        /// SQL Server's system tables over SQLite's catalog; procedures live in __procedures.
        /// </summary>
        private const string SystemViews = @"
CREATE TABLE IF NOT EXISTS main.__procedures (name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT);
CREATE TEMP TABLE IF NOT EXISTS sysusers (uid smallint, name nvarchar);
CREATE TEMP TABLE IF NOT EXISTS sysobjects (id int, name nvarchar, xtype nchar, type nchar, uid smallint, parent_obj int);
CREATE TEMP TABLE IF NOT EXISTS syscolumns (id int, colid smallint, name nvarchar, xtype tinyint, length smallint, status tinyint, iscomputed int);
CREATE TEMP TABLE IF NOT EXISTS sysforeignkeys (constid int, fkeyid int, rkeyid int, fkey smallint, rkey smallint, keyno smallint);";

        /// <summary>
        /// Fills SQL Server's system tables from SQLite's catalog; procedures live in __procedures.
        /// </summary>
        private const string RefreshSystemTables = @"
DELETE FROM temp.sysusers; INSERT INTO temp.sysusers VALUES (1, 'dbo'), (4, 'sys');
DELETE FROM temp.sysobjects; INSERT INTO temp.sysobjects
  SELECT rowid, name, CASE type WHEN 'table' THEN 'U' ELSE 'V' END, CASE type WHEN 'table' THEN 'U' ELSE 'V' END, 1, 0
  FROM main.sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%' AND name <> '__procedures'
  UNION ALL SELECT 1000000 + rowid, name, 'P', 'P', 1, 0 FROM main.__procedures;
DELETE FROM temp.syscolumns; INSERT INTO temp.syscolumns
  SELECT m.rowid, p.cid + 1, p.name,
    CASE WHEN lower(p.type) LIKE 'bigint%' THEN 127 WHEN lower(p.type) LIKE '%int%' THEN 56 WHEN lower(p.type) LIKE 'nvarchar%' OR lower(p.type) LIKE 'nchar%' THEN 231 WHEN lower(p.type) LIKE '%char%' OR lower(p.type) LIKE '%text%' THEN 167
      WHEN lower(p.type) LIKE '%date%' THEN 61 WHEN lower(p.type) LIKE 'uniqueidentifier%' THEN 36 WHEN lower(p.type) LIKE 'bit%' THEN 104
      WHEN lower(p.type) LIKE '%binary%' OR lower(p.type) LIKE 'image%' THEN 165 WHEN lower(p.type) LIKE 'money%' THEN 60 WHEN lower(p.type) LIKE 'decimal%' OR lower(p.type) LIKE 'numeric%' THEN 106 ELSE 62 END,
    CASE WHEN p.type LIKE '%(%' THEN CAST(substr(p.type, instr(p.type, '(') + 1) AS INTEGER) * (CASE WHEN lower(p.type) LIKE 'n%' THEN 2 ELSE 1 END) ELSE 8 END,
    CASE WHEN p.""notnull"" OR p.pk THEN 0 ELSE 8 END, 0
  FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table','view') AND m.name NOT LIKE 'sqlite%';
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
                    Run(statement.Value, parameters, w);
                }
                catch (SqlError e)
                {
                    Console.Error.WriteLine("error " + e.Number + " in: " + statement.Value);
                    w.Message(true, e.Number, 16, e.Message, statement.Key);
                    w.Done(2, 0);
                    return w.Buffer.ToArray();
                }
                catch (SqliteException e)
                {
                    Console.Error.WriteLine(e.Message + " in: " + Translate(statement.Value));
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
                        && !(word == "select" && (previousWord == "union" || previousWord == "all" || previousWord == "except" || previousWord == "intersect" || firstWord == "insert" || firstWord == "create"))
                        && !(word == "set" && firstWord == "update")
                        && !Regex.IsMatch(current.ToString(), @"^\s*(create|alter)\s+proc", RegexOptions.IgnoreCase);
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
            if ((m = Regex.Match(statement, @"^set\s+rowcount\s+(\d+)", RegexOptions.IgnoreCase)).Success) { rowCount = int.Parse(m.Groups[1].Value); return; }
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
                using (var c = new SqliteConnection("Data Source=" + FileOf(m.Groups[1].Value))) c.Open();
                w.Done(0x01, 0, 0xFD);
                return;
            }
            if (Regex.IsMatch(statement, @"^(exec(ute)?\s+)?(master\.\.)?sp_databases\b", RegexOptions.IgnoreCase))
            {
                Rows(w, new[] { "DATABASE_NAME", "DATABASE_SIZE", "REMARKS" }, Directory.GetFiles(folder, "*.db").Where(f => Path.GetFileNameWithoutExtension(f) != "master").Select(f => new object[] { Path.GetFileNameWithoutExtension(f), new FileInfo(f).Length / 1024, null }).Prepend(new object[] { "master", 0L, null }));
                return;
            }
            if (Regex.IsMatch(lower, @"\bsys(objects|columns|users|foreignkeys)\b"))
                Execute(RefreshSystemTables);
            if (lower.Contains("sysdatabases"))
            {
                Execute("DROP TABLE IF EXISTS temp.sysdatabases; CREATE TEMP TABLE sysdatabases(name TEXT, dbid INTEGER)");
                int id = 1;
                foreach (string name in Directory.GetFiles(folder, "*.db").Select(f => Path.GetFileNameWithoutExtension(f)).Where(n => n != "master").Prepend("master"))
                    using (var c = Command("INSERT INTO temp.sysdatabases VALUES (@name, @id)", new Dictionary<string, object> { { "@name", name }, { "@id", id++ } })) c.ExecuteNonQuery();
            }
            Query(Translate(statement), parameters, w);
        }

        private void Rows(TdsWriter w, string[] names, IEnumerable<object[]> rows)
        {
            var list = rows.ToList();
            var columns = names.Select((n, i) => new KeyValuePair<string, TdsWriter.Kind>(n, list.Select(r => r[i]).FirstOrDefault(v => v != null) is long ? TdsWriter.Kind.BigInt : TdsWriter.Kind.Text)).ToList();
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
                        c.Parameters.AddWithValue(p.Key, p.Value is Guid g ? g.ToString().ToUpperInvariant() : p.Value is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss.fff") : p.Value ?? DBNull.Value);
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
                    columns.Add(new KeyValuePair<string, TdsWriter.Kind>(r.GetName(i), KindOf(r.GetDataTypeName(i), rows.Select(v => v[i]).Where(v => !(v is DBNull)).ToList())));
                w.ColumnMetadata(columns);
                foreach (var row in rows) w.Row(columns, row);
                w.Done(0x11, rows.Count, 0xFD);
            }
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
            if (t.Contains("float") || t.Contains("real") || t.Contains("money") || t.Contains("decimal") || t.Contains("numeric")) return TdsWriter.Kind.Float;
            if (t.Contains("binary") || t.Contains("image") || t == "blob") return TdsWriter.Kind.Binary;
            if (t.Contains("char") || t.Contains("text") || t.Contains("xml")) return TdsWriter.Kind.Text;
            if (sample is long) return TdsWriter.Kind.BigInt;
            if (sample is double) return TdsWriter.Kind.Float;
            if (sample is byte[]) return TdsWriter.Kind.Binary;
            return TdsWriter.Kind.Text;
        }

        /// <summary>
        /// T-SQL forms that SQLite writes differently.
        /// </summary>
        private static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"(?<![\w\]])(\[dbo\]|dbo)\.", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bmaster\.\.", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"^\s*insert\s+(?!into\b)", "insert into ", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"^\s*delete\s+(?!from\b)", "delete from ", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bisnull\s*\(", "ifnull(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\blen\s*\(", "length(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bdefault\s+(\w+\s*\(\s*\))", "default ($1)", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\b(rowguidcol|clustered|nonclustered|not\s+for\s+replication)\b|\bidentity\s*(\(\s*\d+\s*,\s*\d+\s*\))?|\bwith\s*\(\s*tablockx\s*\)|\bon\s+\[primary\]|\bcollate\s+\w+", "", RegexOptions.IgnoreCase);
            if (Regex.IsMatch(sql, @"^\s*select\b", RegexOptions.IgnoreCase))
                sql = Regex.Replace(sql, @"(,|\bselect\b)(\s*)\[([^\]]+)\]\s*=\s*([^,]+?)(?=\s*(,|\bfrom\b|$))", "$1$2$4 as [$3]", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match top = Regex.Match(sql, @"^\s*select\s+top\s+\(?(\d+)\)?\s+", RegexOptions.IgnoreCase);
            if (top.Success) sql = "select " + sql.Substring(top.Length) + " limit " + top.Groups[1].Value;
            return sql;
        }
    }
}

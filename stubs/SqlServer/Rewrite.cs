// Stands in for SQL Server: rewrites T-SQL select forms that SQLite writes differently.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// "select top N ..." becomes "select ... limit N", and "[alias]=expression" items of a
    /// select list become "expression as [alias]", at any depth of the statement.
    /// </summary>
    static class Rewrite
    {
        /// <summary>
        /// Works on tokens rather than parsing, keeping whitespace and comments in place; SQL
        /// Server itself accepts these forms unchanged, so nothing like this runs there.
        /// </summary>
        private static readonly Regex TokenPattern = new Regex(@"\s+|--[^\n]*|/\*.*?\*/|'(?:[^']|'')*'|\[[^\]]*\]|""[^""]*""|[A-Za-z_@#][\w@#$]*|\d+(\.\d+)?|.", RegexOptions.Singleline);

        class Select { public int Depth; public string Limit; public int ItemStart; public string Alias; public bool InList = true; }

        public static string Selects(string sql)
        {
            List<string> tokens = new List<string>();
            foreach (Match m in TokenPattern.Matches(sql)) tokens.Add(m.Value);
            StringBuilder output = new StringBuilder();
            Stack<Select> open = new Stack<Select>();
            int depth = 0;
            Action<Select> endItem = s => { if (s.Alias != null) output.Append(" as ").Append(s.Alias); s.Alias = null; };
            Action closeAll = null;
            for (int i = 0; i < tokens.Count; i++)
            {
                string t = tokens[i], lower = t.ToLowerInvariant();
                Select current = open.Count > 0 ? open.Peek() : null;
                if (t == "(") depth++;
                if (t == ")")
                {
                    while (open.Count > 0 && open.Peek().Depth == depth)
                    {
                        Select s = open.Pop();
                        if (s.InList) endItem(s);
                        if (s.Limit != null) output.Append(" limit ").Append(s.Limit);
                    }
                    depth--;
                }
                if (current != null && current.Depth == depth && current.InList)
                {
                    if (t == "," || lower == "from" || lower == "into")
                    {
                        endItem(current);
                        if (t == ",") { output.Append(t); current.ItemStart = i + 1; continue; }
                        current.InList = false;
                    }
                }
                if (lower == "union" || lower == "except" || lower == "intersect")
                    while (open.Count > 0 && open.Peek().Depth == depth)
                    {
                        Select s = open.Pop();
                        if (s.InList) endItem(s);
                        if (s.Limit != null) output.Append(" limit ").Append(s.Limit);
                    }
                if (lower == "select")
                {
                    Select s = new Select { Depth = depth };
                    output.Append(t);
                    int j = i + 1;
                    while (j < tokens.Count && IsSpace(tokens[j])) j++;
                    if (j < tokens.Count && tokens[j].ToLowerInvariant() == "top")
                    {
                        int k = j + 1;
                        while (k < tokens.Count && IsSpace(tokens[k])) k++;
                        if (k < tokens.Count && tokens[k] == "(") { s.Limit = tokens[k + 1]; k += 2; }
                        else s.Limit = tokens[k];
                        i = k;
                    }
                    s.ItemStart = i + 1;
                    open.Push(s);
                    continue;
                }
                if (current != null && current.Depth == depth && current.InList && i >= current.ItemStart && current.Alias == null && !IsSpace(t) && IsItemStart(tokens, current.ItemStart, i))
                {
                    int j = i + 1;
                    while (j < tokens.Count && IsSpace(tokens[j])) j++;
                    // Names beginning with @ never match, so a T-SQL variable assignment "@v =
                    // expr" passes through as written, and a name followed by "==" or "=>" is not
                    // taken as an alias.
                    bool name = t.StartsWith("[") || Regex.IsMatch(t, @"^[A-Za-z_]\w*$");
                    if (name && j < tokens.Count && tokens[j] == "=" && !(j + 1 < tokens.Count && (tokens[j + 1] == "=" || tokens[j + 1] == ">")))
                    {
                        current.Alias = t.StartsWith("[") ? t : "[" + t + "]";
                        i = j;
                        continue;
                    }
                }
                output.Append(t);
            }
            while (open.Count > 0)
            {
                Select s = open.Pop();
                if (s.InList) endItem(s);
                if (s.Limit != null) output.Append(" limit ").Append(s.Limit);
            }
            return output.ToString();
        }

        private static bool IsSpace(string t) { return t.Length == 0 || char.IsWhiteSpace(t[0]) || t.StartsWith("--") || t.StartsWith("/*"); }

        private static bool IsItemStart(List<string> tokens, int start, int i)
        {
            for (int k = start; k < i; k++) if (!IsSpace(tokens[k])) return false;
            return true;
        }
    }
}

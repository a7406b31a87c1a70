// Stand-in for SQL Server (see Program.cs): rewrites only what SQLite lacks in the project's SQL.
using System.Text.RegularExpressions;

namespace Stubs.SqlServer
{
    public static class Rewriter
    {
        /// <summary>
        /// TOP (n) becomes LIMIT n at the end of the same SELECT, and a select item
        /// alias='literal' becomes 'literal' AS alias.
        /// </summary>
        public static string Rewrite(string sql)
        {
            sql = Regex.Replace(sql, @"(?is)\bselect\b(.*?)\bfrom\b", m => "select" +
                Regex.Replace(m.Groups[1].Value, @"(?<![\w\].])(\w+)\s*=\s*('(?:[^']|'')*')", "$2 AS $1") + "from");
            for (Match top; (top = Regex.Match(sql, @"(?i)\btop\s*\(")).Success;)
            {
                int open = top.Index + top.Length - 1, close = End(sql, open + 1);
                string n = sql.Substring(open, close - open + 1);
                sql = sql.Remove(top.Index, close + 1 - top.Index);
                sql = sql.Insert(End(sql, top.Index), " LIMIT " + n + " ");
            }
            return sql;
        }

        /// <summary>The index of the ')' that closes the level at which at stands, or the end.</summary>
        private static int End(string sql, int at)
        {
            for (int depth = 0; at < sql.Length; at++)
            {
                if (sql[at] == '(')
                {
                    depth++;
                }
                else if (sql[at] == ')' && depth-- == 0)
                {
                    break;
                }
            }
            return at;
        }

        /// <summary>
        /// A file's statements for SQLite: a statement that starts a line without a ';' before
        /// it (as song.sql writes them) is closed at that line.
        /// </summary>
        public static string Statements(string text)
        {
            return Regex.Replace(text, @"(?im)^(?=[ \t]*(insert|create)\b)", ";");
        }
    }
}

// Stand-in for the ACCP.DAO data-access library, an outside library that no package registry
// serves. It holds only the members the screens of the image-upload version call and runs their
// SQL on MariaDB through MySql.Data, with App.config's mysql_A connection string. That SQL was
// written for an Access database, so three Access forms are rewritten before a statement runs,
// and nothing else: "select top n ..." becomes "select ... limit n", a + beside a quoted string
// becomes || (string concatenation: PIPES_AS_CONCAT is added to the session's sql_mode just before
// such a statement), and a number glued to "and" (site_id=3and state=1) gets its space.
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;

namespace ACCP.DAO
{
    public interface ICommonDAO
    {
        string CommandText { get; set; }

        DataTable GetTable();

        object GetScalar();

        int RunSql();

        void Open();

        void Close();

        void BeginTrans();

        void Commit();

        void Rollback();
    }

    public class DataFactory
    {
        /// <summary>A new data-access object on its own, still closed, connection.</summary>
        public static ICommonDAO GetDao()
        {
            return new MySqlDao(ConfigurationManager.ConnectionStrings["mysql_A"].ConnectionString);
        }
    }

    internal class MySqlDao : ICommonDAO
    {
        private readonly MySqlConnection _Conn;
        private MySqlTransaction _Trans;

        public MySqlDao(string connectionString)
        {
            _Conn = new MySqlConnection(connectionString);
        }

        public string CommandText { get; set; }

        /// <summary>
        /// The rows of CommandText. Like every statement, it opens a closed connection for itself
        /// and closes it again afterwards; an open one stays open.
        /// </summary>
        public DataTable GetTable()
        {
            DataTable dt = new DataTable();
            Run(cmd => new MySqlDataAdapter(cmd).Fill(dt));
            return dt;
        }

        /// <summary>The first column of the first row, or null when there is no row.</summary>
        public object GetScalar()
        {
            object value = null;
            Run(cmd => value = cmd.ExecuteScalar());
            return value;
        }

        /// <summary>The count of rows changed.</summary>
        public int RunSql()
        {
            int count = 0;
            Run(cmd => count = cmd.ExecuteNonQuery());
            return count;
        }

        public void Open()
        {
            if (_Conn.State != ConnectionState.Open) _Conn.Open();
        }

        /// <summary>Closing with a transaction still open undoes it.</summary>
        public void Close()
        {
            _Trans = null;
            if (_Conn.State != ConnectionState.Closed) _Conn.Close();
        }

        /// <summary>Opens the connection when it is closed; it stays open until Close.</summary>
        public void BeginTrans()
        {
            Open();
            _Trans = _Conn.BeginTransaction();
        }

        public void Commit()
        {
            _Trans.Commit();
            _Trans = null;
        }

        /// <summary>Does nothing when no transaction is open, e.g. when Open itself failed.</summary>
        public void Rollback()
        {
            if (_Trans == null) return;
            if (_Conn.State == ConnectionState.Open) _Trans.Rollback();
            _Trans = null;
        }

        /// <summary>
        /// A failed statement throws and leaves an open transaction open: MariaDB undoes only that
        /// statement.
        /// </summary>
        private void Run(System.Action<MySqlCommand> action)
        {
            bool concat;
            string sql = ToMariaDb(CommandText, out concat);
            bool wasClosed = _Conn.State == ConnectionState.Closed;
            if (wasClosed) _Conn.Open();
            try
            {
                if (concat)
                {
                    using (MySqlCommand mode = new MySqlCommand("SET SESSION sql_mode=CONCAT(@@sql_mode,',PIPES_AS_CONCAT')", _Conn, _Trans))
                        mode.ExecuteNonQuery();
                }
                using (MySqlCommand cmd = new MySqlCommand(sql, _Conn, _Trans))
                    action(cmd);
            }
            finally
            {
                if (wasClosed) _Conn.Close();
            }
        }

        private static readonly Regex Top = new Regex(@"^(\s*select\s+)top\s+(\d+)\s+", RegexOptions.IgnoreCase);
        private static readonly Regex GluedAnd = new Regex(@"(?<![\w.])(\d+)(and\b)", RegexOptions.IgnoreCase);
        private static readonly Regex PlusBefore = new Regex(@"\+(\s*)$");
        private static readonly Regex PlusAfter = new Regex(@"^(\s*)\+");

        /// <summary>
        /// Rewrites the three Access forms outside quoted strings; quoted strings ('' inside one
        /// being a quote) are left as they are.
        /// </summary>
        private static string ToMariaDb(string sql, out bool concat)
        {
            concat = false;
            // Even indexes are the text between quoted strings, odd ones the quoted strings.
            List<string> parts = new List<string>();
            int start = 0;
            bool quoted = false;
            for (int i = 0; i < sql.Length; i++)
            {
                if (sql[i] != '\'') continue;
                if (quoted && i + 1 < sql.Length && sql[i + 1] == '\'') { i++; continue; }
                parts.Add(sql.Substring(start, quoted ? i + 1 - start : i - start));
                start = quoted ? i + 1 : i;
                quoted = !quoted;
            }
            parts.Add(sql.Substring(start));
            if (quoted) parts.Add("");

            string limit = null;
            Match top = Top.Match(parts[0]);
            if (top.Success)
            {
                limit = top.Groups[2].Value;
                parts[0] = top.Groups[1].Value + parts[0].Substring(top.Length);
            }
            for (int k = 0; k < parts.Count; k += 2)
            {
                parts[k] = GluedAnd.Replace(parts[k], "$1 $2");
                if (k + 1 < parts.Count && PlusBefore.IsMatch(parts[k]))
                {
                    parts[k] = PlusBefore.Replace(parts[k], "||$1");
                    concat = true;
                }
                if (k > 0 && PlusAfter.IsMatch(parts[k]))
                {
                    parts[k] = PlusAfter.Replace(parts[k], "$1||");
                    concat = true;
                }
            }
            StringBuilder sb = new StringBuilder();
            foreach (string part in parts) sb.Append(part);
            string result = sb.ToString();
            if (limit != null)
            {
                result = result.TrimEnd();
                bool semicolon = result.EndsWith(";");
                result = result.TrimEnd(';') + " limit " + limit + (semicolon ? ";" : "");
            }
            return result;
        }
    }
}

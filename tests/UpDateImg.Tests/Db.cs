using System.Configuration;
using MySql.Data.MySqlClient;

namespace UpDateImg.Tests
{
    /// <summary>Seeds and reads rows in the program's MariaDB database for the tests.</summary>
    public static class Db
    {
        static readonly string ConnectionString = ConfigurationManager.ConnectionStrings["mysql_A"].ConnectionString;

        /// <summary>Runs a statement with ?p0, ?p1 ... parameters and answers the last inserted id.</summary>
        public static long Exec(string sql, params object[] values)
        {
            using (var conn = new MySqlConnection(ConnectionString))
            using (var cmd = new MySqlCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("?p" + i, values[i]);
                conn.Open();
                cmd.ExecuteNonQuery();
                return cmd.LastInsertedId;
            }
        }

        /// <summary>The first column of the first row, or null.</summary>
        public static object Scalar(string sql, params object[] values)
        {
            using (var conn = new MySqlConnection(ConnectionString))
            using (var cmd = new MySqlCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("?p" + i, values[i]);
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }
    }
}

/*
 * Runs MySQL queries and non-query commands against the connection string named mysql_A in the
 * application configuration. Read methods each build their own connection and either fill a
 * DataSet or DataTable or hand a live reader to a callback, logging and rethrowing any failure.
 * Write methods share one connection held by the instance, serialize on the instance monitor, and
 * report the outcome as a Result instead of throwing. Static helpers build MySqlParameter objects
 * for either path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Data;
using System.Runtime.CompilerServices;
using MySql.Data.MySqlClient;
using Tools;

namespace UpdateImg
{
    public class AccessDB_MySql
    {
        /// <summary>
        /// Shared instance for callers. The constructor is protected, so other code reaches this
        /// class through ME, through Execute_More or through a subclass.
        /// </summary>
        public static readonly AccessDB_MySql ME = new AccessDB_MySql();

        private readonly string _ConnectionString;
        public string ConnectionString
        {
            get { return _ConnectionString; }
        }

        /// <summary>
        /// Single connection reused by every Execute call on this instance. It is opened on demand
        /// and closed after each command, and access to it is serialized by locking on the
        /// instance.
        /// </summary>
        private readonly MySqlConnection _ConnW = null;

        protected AccessDB_MySql()
        {
            // A missing mysql_A entry makes the indexer return null, so this line throws and ME
            // cannot be created.
            _ConnectionString = ConfigurationManager.ConnectionStrings["mysql_A"].ConnectionString;
            _ConnW = new MySqlConnection(_ConnectionString);
        }

        #region get==============================================

        /// <summary>
        /// 多个表
        /// select *  from  table1;select * from table2
        /// </summary>
        public DataSet SelectDataSet(CommandType commandType, string sql,
            params IDataParameter[] commandParameters)
        {
            // Each call gets its own connection, so reads never wait on the monitor that guards
            // the write connection.
            MySqlConnection conn = new MySqlConnection(ConnectionString);
            DataSet ds = new DataSet();
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            cmd.CommandType = commandType;
            if (commandParameters != null)
            {
                cmd.Parameters.AddRange(commandParameters);
            }
            MySqlDataAdapter da = new MySqlDataAdapter(cmd);
            try
            {
                // Fill opens the connection itself when it is closed, so no explicit Open is
                // needed here.
                da.Fill(ds);
            }
            catch (Exception exc)
            {
                // A failure is logged and passed on, so the caller never takes it for no rows.
                Loger.LogW(exc.StackTrace);
                throw;
            }
            finally
            {
                conn.Close();
            }
            return ds;
        }

        public DataTable SelectTable(CommandType commandType, string sql,
            params IDataParameter[] commandParameters)
        {
            MySqlConnection conn = new MySqlConnection(ConnectionString);
            DataTable dt = new DataTable();
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            cmd.CommandType = commandType;
            if (commandParameters != null)
            {
                cmd.Parameters.AddRange(commandParameters);
            }
            MySqlDataAdapter da = new MySqlDataAdapter(cmd);
            try
            {
                da.Fill(dt);
            }
            catch (Exception exc)
            {
                Loger.LogW(exc.StackTrace);
                throw;
            }
            finally
            {
                conn.Close();
            }
            return dt;
        }

        public void SelectReader(CommandType commandType, string sql, IDataParameter[] commandParameters, Action<IDataReader> callback)
        {
            MySqlConnection conn = new MySqlConnection(ConnectionString);
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            cmd.CommandType = commandType;
            if (commandParameters != null)
            {
                cmd.Parameters.AddRange(commandParameters);
            }
            // The timeout is in seconds. A query running longer than 30 seconds throws and is
            // logged below together with its SQL text.
            cmd.CommandTimeout = 30;
            IDataReader res = null;
            try
            {
                if (conn.State != ConnectionState.Open) conn.Open();
                res = cmd.ExecuteReader();
                // The reader is only valid inside the callback and is closed once it returns.
                // Exceptions thrown by the callback are also logged here and passed on.
                callback(res);
                res.Close();
            }
            catch (Exception exc)
            {
                Loger.LogW(exc.Message + " ==> " + exc.StackTrace + "==>" + sql);
                throw;
            }
            finally
            {
                // Closing again here covers the path where the callback threw before the reader
                // was closed above.
                if (res != null) res.Close();
                conn.Close();
            }
        }
        public void SelectReader(string sql, IDataParameter[] commandParameters, Action<IDataReader> callback)
        {
            SelectReader(CommandType.Text, sql, commandParameters, callback);
        }
        #endregion
        #region Modify=========================================

        /// <summary>
        /// 仅Insert返回标识，其他，返回影响行数
        /// </summary>
        public Result Execute(string sql, IDataParameter[] commandParameters, bool isInsert = false)
        {
            MySqlCommand cmd = new MySqlCommand(sql, _ConnW);
            cmd.CommandType = System.Data.CommandType.Text;
            if (commandParameters != null)
            {
                cmd.Parameters.AddRange(commandParameters);
            }
            // lock(this) takes the same monitor as the Synchronized attribute on the other two
            // write methods. As a result, all three run one at a time over _ConnW for a given
            // instance.
            lock (this)
            {
                try
                {
                    if (_ConnW.State != ConnectionState.Open)
                    {
                        _ConnW.Open();
                    }
                    int res = cmd.ExecuteNonQuery();
                    if (res > 0)
                    {
                        if (isInsert)
                        {
                            // For an insert, the Result carries the auto-increment id that this
                            // command generated instead of the row count. For example, inserting
                            // one row that receives id 42 yields 42.
                            return new Result(true, string.Empty, cmd.LastInsertedId, 0);
                        }
                        else
                        {
                            return new Result(true, string.Empty, res, 0);
                        }
                    }
                    else
                    {
                        // Zero affected rows, such as an UPDATE whose WHERE clause matches
                        // nothing, is reported as a failure with code 100 rather than as an error.
                        return new Result(false, "没有任何记录被更新", null, 100);
                    }
                }
                catch (Exception exc)
                {
                    Loger.LogW(exc.Message + "==>" + exc.StackTrace + "==>" + sql);
                    // Database errors are logged with the SQL and returned as a Result with code
                    // -1. Unlike the read methods, nothing is rethrown.
                    return new Result(false, "数据库更新错误：" + exc.Message, null, -1);
                }
                finally
                {
                    // The shared connection is closed after every command, so the next call has to
                    // reopen it.
                    _ConnW.Close();
                    cmd.Parameters.Clear();
                }
            }
        }

        /// <summary>
        /// Synchronized locks on the instance for the whole call, which is the same monitor as
        /// lock(this) in the overload above.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Result Execute(string sql, CommandType cmdType, IDataParameter[] commandParameters)
        {
            MySqlCommand cmd = new MySqlCommand(sql, _ConnW);
            cmd.CommandType = cmdType;
            if (commandParameters != null)
            {
                cmd.Parameters.AddRange(commandParameters);
            }
            try
            {
                if (_ConnW.State != ConnectionState.Open)
                {
                    _ConnW.Open();
                }
                int res = cmd.ExecuteNonQuery();
                if (res > 0)
                {
                    return new Result(true, string.Empty, res, 0);
                }
                else
                {
                    return new Result(false, "没有任何记录被更新", null, 100);
                }
            }
            catch (Exception exc)
            {
                Loger.LogW(exc.StackTrace);
                return new Result(false, "数据库更新错误：" + exc.Message, null, -1);
            }
            finally
            {
                _ConnW.Close();
                cmd.Parameters.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public Result Execute_SP(string sql, IDataParameter[] commandParameters)
        {
            MySqlCommand cmd = new MySqlCommand(sql, _ConnW);
            cmd.CommandType = CommandType.StoredProcedure;
            if (commandParameters != null)
            {
                cmd.Parameters.AddRange(commandParameters);
            }
            try
            {
                if (_ConnW.State != ConnectionState.Open)
                {
                    _ConnW.Open();
                }
                int res = cmd.ExecuteNonQuery();
                if (res > 0)
                {
                    return new Result(true, string.Empty, res, 0);
                }
                else
                {
                    // Uses the two-argument Result constructor, unlike the zero-row cases of the
                    // Execute overloads.
                    return new Result(false, "没有任何记录被更新");
                }
            }
            catch (Exception exc)
            {
                Loger.LogW(exc.StackTrace);
                return new Result(false, "数据库更新错误：" + exc.Message, null, -1);
            }
            finally
            {
                _ConnW.Close();
                cmd.Parameters.Clear();
            }
        }
        #endregion
        #region Reader
        /// <summary>
        /// 判断是否包含FieldName字段
        /// </summary>
        public bool ReaderIsContainName(IDataReader reader, string fieldName)
        {
            // Names are compared with ordinal, case-sensitive string equality, so a column named
            // Id does not match id. A reader with no columns returns false.
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (reader.GetName(i) == fieldName)
                    return true;
            }
            return false;
        }
        #endregion
        #region
        /// <summary>
        /// MYSQL输入参数
        /// </summary>
        public static IDataParameter AddInParam(string pName, MySqlDbType dbType, int size, object val)
        {
            // Declares the MySQL type and size explicitly instead of inferring them from the
            // value.
            return new MySqlParameter(pName, dbType, size) { Value = val };
        }

        public static IDataParameter AddInParam(string pName, object val)
        {
            // The parameter type is inferred from the runtime type of val.
            return new MySqlParameter(pName, val);
        }

        public static Result Execute_More(string sql, IDataParameter[] commandParameters, bool isInsert = false)
        {
            // A fresh instance opens its own write connection from the configuration and locks on
            // itself. This call is therefore not serialized with writes made through ME.
            AccessDB_MySql ado = new AccessDB_MySql();
            return ado.Execute(sql, commandParameters, isInsert);
        }
        #endregion
    }
}

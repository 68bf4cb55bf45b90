/*
 * Maps one zxjy_task row to a TaskInfo and loads it by id. The two-argument PrepareModel fills an
 * object the caller passes in, so a subclass such as TaskInfo2_Find can create its own instance,
 * fill the shared columns here and then read its extra columns from the same row.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace UpdateImg.Model
{
    /// <summary>
    /// 商家任务 (zxjy_task). number is how many buyers the task wants and qrnumber how many have
    /// taken it; UserTask.Insert and UserTask.Delete move qrnumber. mark links the task to its
    /// zxjy_taskmodel and zxjy_tasktime rows.
    /// </summary>
    public class TaskInfo
    {
        /// <summary>
        /// Protected: outside code cannot create one and gets rows through GetByID or a subclass.
        /// </summary>
        protected TaskInfo()
        {
        }

        #region 基本属性

        private int _id;
        /// <summary>获取或设置 </summary>
        public int id { get { return _id; } set { _id = value; } }

        private int _userid;
        /// <summary>商家ID</summary>
        public int userid { get { return _userid; } set { _userid = value; } }

        private int _shopid;
        /// <summary>获取或设置 </summary>
        public int shopid { get { return _shopid; } set { _shopid = value; } }

        private int _proid;
        /// <summary>获取或设置 </summary>
        public int proid { get { return _proid; } set { _proid = value; } }

        private int _number;
        /// <summary>任务总数</summary>
        public int number { get { return _number; } set { _number = value; } }

        private int _qrnumber;
        /// <summary>已接任务数</summary>
        public int qrnumber { get { return _qrnumber; } set { _qrnumber = value; } }

        private int _gettime;
        /// <summary>大于0时按时间片分配</summary>
        public int gettime { get { return _gettime; } set { _gettime = value; } }

        private string _mark;
        /// <summary>任务标识，关联任务模型与任务时间</summary>
        public string mark { get { return _mark; } set { _mark = value; } }

        #endregion 基本属性

        static internal TaskInfo PrepareModel(IDataReader dr)
        {
            return PrepareModel(dr, new TaskInfo());
        }

        /// <summary>
        /// Copies the shared columns into p and returns that same object. A NULL numeric column
        /// becomes 0, and the reader must already be positioned on a row.
        /// </summary>
        static protected TaskInfo PrepareModel(IDataReader dr, TaskInfo p)
        {
            p.id = (DbValue.GetInt(dr["id"]) ?? 0);
            p.userid = (DbValue.GetInt(dr["userid"]) ?? 0);
            p.shopid = (DbValue.GetInt(dr["shopid"]) ?? 0);
            p.proid = (DbValue.GetInt(dr["proid"]) ?? 0);
            p.number = (DbValue.GetInt(dr["number"]) ?? 0);
            // qrnumber may reach number; TaskInfo2_Find.GetUserulTaskList lists a task only while
            // it is still below.
            p.qrnumber = (DbValue.GetInt(dr["qrnumber"]) ?? 0);
            p.gettime = (DbValue.GetInt(dr["gettime"]) ?? 0);
            p.mark = DbValue.GetString(dr["mark"]);
            return p;
        }

        #region 常用静态方法

        private static readonly string SQL_GetByID = "SELECT * FROM zxjy_task WHERE id=?id";

        /// <summary>
        /// Returns null when no row has this id.
        /// </summary>
        public static TaskInfo GetByID(int id)
        {
            // Stays null when the query returns no row; with several rows only the first is read.
            TaskInfo theInfo = null;

            // The id is sent as a parameter rather than pasted into the SQL text.
            IDataParameter[] parms = new IDataParameter[] { AccessDB_MySql.AddInParam("?id", MySqlDbType.Int32, 11, id) };
            AccessDB_MySql.ME.SelectReader(SQL_GetByID, parms, delegate (IDataReader reader)
            {
                if (reader.Read())
                {
                    theInfo = PrepareModel(reader);
                }
            });

            return theInfo;
        }

        #endregion 常用静态方法
    }
}

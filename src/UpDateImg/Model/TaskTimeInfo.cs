/*
 * Maps a zxjy_tasktime row to a TaskTimeInfo holding id, start and end, and finds a window by task
 * mark. When a mark has several rows, GetByID2 returns only the one with the lowest id, which need
 * not be the one open now.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace UpdateImg.Model
{
    /// <summary>
    /// 任务时间 (zxjy_tasktime): the window from start to end in which a task is handed out.
    /// Found by the task's mark.
    /// </summary>
    public class TaskTimeInfo
    {
        /// <summary>
        /// Protected: outside code gets instances only through GetByID2.
        /// </summary>
        protected TaskTimeInfo()
        {
        }

        #region 基本属性

        private int _id;
        /// <summary>获取或设置 </summary>
        public int id { get { return _id; } set { _id = value; } }

        private DateTime _start;
        /// <summary>开始时间</summary>
        public DateTime start { get { return _start; } set { _start = value; } }

        private DateTime _end;
        /// <summary>结束时间</summary>
        public DateTime end { get { return _end; } set { _end = value; } }

        #endregion 基本属性

        static internal TaskTimeInfo PrepareModel(IDataReader dr)
        {
            TaskTimeInfo p = new TaskTimeInfo();
            p.id = (DbValue.GetInt(dr["id"]) ?? 0);
            // A NULL start or end becomes DateTime.MinValue instead of failing, so a missing end
            // reads as a window that closed long ago.
            p.start = (DbValue.GetDateTime(dr["start"]) ?? DateTime.MinValue);
            p.end = (DbValue.GetDateTime(dr["end"]) ?? DateTime.MinValue);
            return p;
        }

        #region 常用静态方法

        private static readonly string SQL_GetByID2 = "SELECT * FROM zxjy_tasktime WHERE mark=?mark ORDER BY id LIMIT 1";

        /// <summary>
        /// 根据任务标识获取任务时间, null when the mark has none.
        /// </summary>
        public static TaskTimeInfo GetByID2(string mark)
        {
            TaskTimeInfo theInfo = null;
            IDataParameter[] parms = new IDataParameter[] { AccessDB_MySql.AddInParam("?mark", MySqlDbType.VarChar, 50, mark) };
            // The delegate runs while the reader is open and reads at most its first row into
            // theInfo.
            AccessDB_MySql.ME.SelectReader(SQL_GetByID2, parms, delegate (IDataReader reader)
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

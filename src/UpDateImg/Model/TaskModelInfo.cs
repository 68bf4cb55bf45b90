/*
 * Reads rows of zxjy_taskmodel into objects holding an id, a text price and a commission.
 * Instances are built only by PrepareModel, and only through the two lookups: one by id and one by
 * a task's mark. Both lookups pass their SQL and parameters to Get, which returns the first row or
 * null.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace UpdateImg.Model
{
    /// <summary>
    /// 任务模型 (zxjy_taskmodel): the order price of a task and the commission its merchant pays
    /// for each buyer. Found by the task's mark.
    /// </summary>
    public class TaskModelInfo
    {
        /// <summary>
        /// Protected, so other code gets instances from the lookups and not by construction.
        /// </summary>
        protected TaskModelInfo()
        {
        }

        #region 基本属性

        private int _id;
        /// <summary>获取或设置 </summary>
        public int id { get { return _id; } set { _id = value; } }

        /// <summary>
        /// Kept as text, so callers parse it; TaskInfo2_Find.AddUserTask treats an unparsable price
        /// as 0.
        /// </summary>
        private string _price;
        /// <summary>商品单价(文本)</summary>
        public string price { get { return _price; } set { _price = value; } }

        private double _commission;
        /// <summary>每单佣金</summary>
        public double commission { get { return _commission; } set { _commission = value; } }

        #endregion 基本属性

        static internal TaskModelInfo PrepareModel(IDataReader dr)
        {
            TaskModelInfo p = new TaskModelInfo();
            // A NULL id or commission becomes 0.
            p.id = (DbValue.GetInt(dr["id"]) ?? 0);
            p.price = DbValue.GetString(dr["price"]);
            p.commission = (DbValue.GetDouble(dr["commission"]) ?? 0);
            return p;
        }

        #region 常用静态方法

        private static readonly string SQL_GetByID = "SELECT * FROM zxjy_taskmodel WHERE id=?id";
        /// <summary>
        /// When several models share a mark, the one with the lowest id is taken.
        /// </summary>
        private static readonly string SQL_GetByID2 = "SELECT * FROM zxjy_taskmodel WHERE mark=?mark ORDER BY id LIMIT 1";

        public static TaskModelInfo GetByID(int id)
        {
            IDataParameter[] parms = new IDataParameter[] { AccessDB_MySql.AddInParam("?id", MySqlDbType.Int32, 11, id) };
            return Get(SQL_GetByID, parms);
        }

        /// <summary>
        /// 根据任务标识获取任务模型, null when the mark has none.
        /// </summary>
        public static TaskModelInfo GetByID2(string mark)
        {
            IDataParameter[] parms = new IDataParameter[] { AccessDB_MySql.AddInParam("?mark", MySqlDbType.VarChar, 50, mark) };
            return Get(SQL_GetByID2, parms);
        }

        private static TaskModelInfo Get(string sql, IDataParameter[] parms)
        {
            TaskModelInfo theInfo = null;
            AccessDB_MySql.ME.SelectReader(sql, parms, delegate (IDataReader reader)
            {
                // Reads only the first row; when there is no row, theInfo stays null and null is
                // returned.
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

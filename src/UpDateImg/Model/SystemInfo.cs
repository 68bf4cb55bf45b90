using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace UpdateImg.Model
{
    /// <summary>
    /// 平台设置 (zxjy_system): one value per id. 82 merchant promoter commission, 83 buyer
    /// promoter commission, 84 smallest withdrawal, 85 guarantee a buyer keeps (DanBaoJin).
    /// </summary>
    public class SystemInfo
    {
        protected SystemInfo()
        {
        }

        private int _id;
        /// <summary>获取或设置 </summary>
        public int id { get { return _id; } set { _id = value; } }

        private string _value;
        /// <summary>设置值(文本)</summary>
        public string value { get { return _value; } set { _value = value; } }

        static internal SystemInfo PrepareModel(IDataReader dr)
        {
            SystemInfo p = new SystemInfo();
            p.id = (DbValue.GetInt(dr["id"]) ?? 0);
            p.value = DbValue.GetString(dr["value"]);
            return p;
        }

        private static readonly string SQL_GetByID = "SELECT * FROM zxjy_system WHERE id=?id";

        /// <summary>
        /// Returns null when no row has this id.
        /// </summary>
        public static SystemInfo GetByID(int id)
        {
            SystemInfo theInfo = null;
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

        /// <summary>
        /// 最小提现金额 (setting 84), read at each use; 0 when the row is missing.
        /// </summary>
        public static double OutcashMoney_Min { get { return GetDouble(84); } }

        /// <summary>
        /// 担保金: what a buyer keeps after a withdrawal (setting 85), read at each use; 0 when the
        /// row is missing.
        /// </summary>
        public static double DanBaoJin { get { return GetDouble(85); } }

        private static double GetDouble(int id)
        {
            var theInfo = GetByID(id);
            double d = 0;
            if (theInfo != null) double.TryParse(theInfo.value, out d);
            return d;
        }
    }
}

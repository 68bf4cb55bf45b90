/*
 * Maps rows of the lorbetor_bindbuyer MySQL table to objects and loads one by primary key or by
 * userid. Both lookups bind a single ?id parameter, run through AccessDB_MySql.ME.SelectReader,
 * and pass the first row, if any, to PrepareModel. No match leaves the result null. Identity for
 * equality and hashing rests on id alone.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace UpdateImg.Model
{
    /// <summary>
    /// 数据表zxjy_bindbuyer的实体类
    /// </summary>
    [Serializable]
    public class BindbuyerInfo : ICloneable
    {
        #region Return SQL Script
        /// <summary>
        /// SQL_GetByID
        /// </summary>
        private static readonly string SQL_GetByID = "SELECT * FROM lorbetor_bindbuyer WHERE id=?id";
        /// <summary>
        /// SQL_GetByID2
        /// </summary>
        private static readonly string SQL_GetByID2 = "SELECT * FROM lorbetor_bindbuyer WHERE userid=?id";
        #endregion

        #region Private Fields
        /// <summary>
        /// Backing fields for the public properties. PrepareModel fills every one of them from the
        /// same-named column.
        /// </summary>
        private int _id;
        private int _userid;
        private int _wangwangid;
        private string _account_info;
        private int _addtime;
        private int _updatetime;
        private byte _sex;
        private string _age;
        private string _region;
        private string _wkqimg;
        #endregion

        #region Model
        /// <summary>
        /// id
        /// </summary>
        public int id
        {
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// userid
        /// </summary>
        public int userid
        {
            set { _userid = value; }
            get { return _userid; }
        }
        /// <summary>
        /// wangwangid
        /// </summary>
        public int wangwangid
        {
            set { _wangwangid = value; }
            get { return _wangwangid; }
        }
        /// <summary>
        /// account_info
        /// </summary>
        public string account_info
        {
            set { _account_info = value; }
            get { return _account_info; }
        }
        /// <summary>
        /// addtime
        /// </summary>
        public int addtime
        {
            set { _addtime = value; }
            get { return _addtime; }
        }
        /// <summary>
        /// updatetime
        /// </summary>
        public int updatetime
        {
            set { _updatetime = value; }
            get { return _updatetime; }
        }
        /// <summary>
        /// sex
        /// </summary>
        public byte sex
        {
            set { _sex = value; }
            get { return _sex; }
        }
        /// <summary>
        /// age
        /// </summary>
        public string age
        {
            set { _age = value; }
            get { return _age; }
        }
        /// <summary>
        /// region
        /// </summary>
        public string region
        {
            set { _region = value; }
            get { return _region; }
        }
        /// <summary>
        /// wkqimg
        /// </summary>
        public string wkqimg
        {
            set { _wkqimg = value; }
            get { return _wkqimg; }
        }
        #endregion

        #region Equals and HashCode Override
        /// <summary>
        /// MemberwiseClone copies value fields and shares string references, which is enough
        /// because every field is a value type or a string.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        /// <summary>
        /// Instances count as equal when their id values match, whatever their other fields hold,
        /// so two loads of the same row compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            BindbuyerInfo p = obj as BindbuyerInfo;
            if (p != null && p.id == id)
                return true;
            return false;
        }
        /// <summary>
        /// Hashes only id, which keeps hashing consistent with Equals for use in sets and
        /// dictionary keys.
        /// </summary>
        public override int GetHashCode()
        {
            return this.id.GetHashCode();
        }
        #endregion

        #region Private Methords
        /// <summary>
        /// The protected constructor means outside code gets instances only through PrepareModel,
        /// and therefore through GetByID or GetByID2.
        /// </summary>
        protected BindbuyerInfo() { }
        /// <summary>
        /// 从数据库中读取记录到实体对象
        /// </summary>
        /// <param name="dataReader">包含记录的IDataReader</param>
        /// <returns>返回实体对象</returns>
        internal static BindbuyerInfo PrepareModel(IDataReader dr)
        {
            // Each nullable DB read falls back to 0 for numeric columns. String columns are
            // assigned exactly as DbValue.GetString returns them.
            BindbuyerInfo model = new BindbuyerInfo();
            model.id = DbValue.GetInt(dr["id"]) ?? 0;
            model.userid = DbValue.GetInt(dr["userid"]) ?? 0;
            model.wangwangid = DbValue.GetInt(dr["wangwangid"]) ?? 0;
            model.account_info = DbValue.GetString(dr["account_info"]);
            model.addtime = DbValue.GetInt(dr["addtime"]) ?? 0;
            model.updatetime = DbValue.GetInt(dr["updatetime"]) ?? 0;
            model.sex = DbValue.GetByte(dr["sex"]) ?? 0;
            model.age = DbValue.GetString(dr["age"]);
            model.region = DbValue.GetString(dr["region"]);
            model.wkqimg = DbValue.GetString(dr["wkqimg"]);
            return model;
        }
        #endregion

        #region GetByID
        /// <summary>
        /// 根据主键获取一个BindbuyerInfo实体。
        /// </summary>
        public static BindbuyerInfo GetByID (int id)
        {

            IDataParameter[] paras = new IDataParameter[] {
				AccessDB_MySql.AddInParam("?id",MySqlDbType.Int32,11,id),
			};
            BindbuyerInfo theInfo = null;

            // The callback reads at most one row, so if several rows match, only the first is
            // used.
            AccessDB_MySql.ME.SelectReader(SQL_GetByID, paras, reader =>
            {
                if (reader.Read())
                {
                    theInfo = PrepareModel(reader);

                }
            });
            return theInfo;
		}
        #endregion

        #region GetByID2
        /// <summary>
        /// 根据用户ID获取一个BindbuyerInfo实体。
        /// </summary>
        public static BindbuyerInfo GetByID2(int userid)
        {

            // The parameter keeps the name ?id because SQL_GetByID2 uses that placeholder for the
            // userid column.
            IDataParameter[] paras = new IDataParameter[] {
				AccessDB_MySql.AddInParam("?id",MySqlDbType.Int32,11,userid),
			};
            BindbuyerInfo theInfo = null;

            AccessDB_MySql.ME.SelectReader(SQL_GetByID2, paras, reader =>
            {
                if (reader.Read())
                {
                    theInfo = PrepareModel(reader);

                }
            });
            // Null when no row has this userid.
            return theInfo;
        }
        #endregion
    }
}

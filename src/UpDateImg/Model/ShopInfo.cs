/*
 * Represents one row of zxjy_shop: a shop record tied to a member, with contact and shipping
 * address details, supporting images, and audit fields. GetByID looks up a row by its sid key and
 * hands the reader to PrepareModel. PrepareModel copies every column onto a new instance and turns
 * NULL numeric columns into 0. Equality and hashing use sid alone, and Clone returns a shallow
 * copy.
 */
using System;

using System.Data;
using MySql.Data.MySqlClient;

using Tools;

namespace UpdateImg.Model
{
    /// <summary>
    /// 商铺
    /// </summary>
    [Serializable]
    public class ShopInfo : ICloneable
    {
        #region Model
        /// <summary>
        /// Row key of zxjy_shop; GetByID, Equals and GetHashCode all use it.
        /// </summary>
        private int _sid;
        private int _userid;
        private int _type;
        private string _manager_num;
        private string _shopname;
        private int _nature;
        private string _sendname;
        private string _sendphone;
        private string _sendarea;
        /// <summary>
        /// The province, city and district parts are documented as ids but are stored and read as
        /// strings, exactly as the columns return them.
        /// </summary>
        private string _sendprovince;
        private string _sendcity;
        private string _senddistrict;
        private string _sendaddress;
        private string _images;
        /// <summary>
        /// Integer time values, like auditingtime, are copied from the row with no conversion.
        /// </summary>
        private int _addtime;
        private string _addIP;
        private int _status;
        /// <summary>
        /// Read as an int, with NULL mapped to 0 by PrepareModel. Nothing here interprets its
        /// values.
        /// </summary>
        private int _auditing;
        private int _auditingtime;
        private string _remark;
        public int sid
        {
            set { _sid = value; }
            get { return _sid; }
        }
        /// <summary>
        /// 添加地址会员ID
        /// </summary>
        public int userid
        {
            set { _userid = value; }
            get { return _userid; }
        }
        /// <summary>
        /// 地址类别
        /// </summary>
        public int type
        {
            set { _type = value; }
            get { return _type; }
        }
        /// <summary>
        /// 商铺编号
        /// </summary>
        public string manager_num
        {
            set { _manager_num = value; }
            get { return _manager_num; }
        }
        /// <summary>
        /// 店铺名称
        /// </summary>
        public string shopname
        {
            set { _shopname = value; }
            get { return _shopname; }
        }
        /// <summary>
        /// 性质
        /// </summary>
        public int nature
        {
            set { _nature = value; }
            get { return _nature; }
        }
        /// <summary>
        /// 收件人
        /// </summary>
        public string sendname
        {
            set { _sendname = value; }
            get { return _sendname; }
        }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string sendphone
        {
            set { _sendphone = value; }
            get { return _sendphone; }
        }
        /// <summary>
        /// 手机区号
        /// </summary>
        public string sendarea
        {
            set { _sendarea = value; }
            get { return _sendarea; }
        }
        /// <summary>
        /// 省id
        /// </summary>
        public string sendprovince
        {
            set { _sendprovince = value; }
            get { return _sendprovince; }
        }
        /// <summary>
        /// 市ID
        /// </summary>
        public string sendcity
        {
            set { _sendcity = value; }
            get { return _sendcity; }
        }
        /// <summary>
        /// 区ｉｄ
        /// </summary>
        public string senddistrict
        {
            set { _senddistrict = value; }
            get { return _senddistrict; }
        }
        /// <summary>
        /// 收货地址
        /// </summary>
        public string sendaddress
        {
            set { _sendaddress = value; }
            get { return _sendaddress; }
        }
        /// <summary>
        /// 相关证明词图片
        /// </summary>
        public string images
        {
            set { _images = value; }
            get { return _images; }
        }
        /// <summary>
        /// 添加时间
        /// </summary>
        public int addtime
        {
            set { _addtime = value; }
            get { return _addtime; }
        }
        /// <summary>
        /// 添加IP
        /// </summary>
        public string addIP
        {
            set { _addIP = value; }
            get { return _addIP; }
        }
        /// <summary>
        /// 状态(0表示启用、１表示默认、２表示删除）
        /// </summary>
        public int status
        {
            set { _status = value; }
            get { return _status; }
        }
        /// <summary>
        /// 是否审核
        /// </summary>
        public int auditing
        {
            set { _auditing = value; }
            get { return _auditing; }
        }
        /// <summary>
        /// 审核时间
        /// </summary>
        public int auditingtime
        {
            set { _auditingtime = value; }
            get { return _auditingtime; }
        }
        /// <summary>
        /// 驳回原因
        /// </summary>
        public string remark
        {
            set { _remark = value; }
            get { return _remark; }
        }
        #endregion Model
        #region
        /// <summary>
        /// The key column is sid, while the query parameter is still named ?id.
        /// </summary>
        private static readonly string SQL_GetByID = "SELECT * FROM zxjy_shop WHERE sid=?id";
        public static ShopInfo GetByID(int id)
        {
            // Stays null when no row has this sid, so callers get null rather than an empty
            // record.
            ShopInfo theInfo = null;
            IDataParameter[] paras = new IDataParameter[] 
            {
              AccessDB_MySql.AddInParam("?id",  MySqlDbType.Int32, 11, id)
            };
            // Only the first row read is mapped; sid is used as a unique key.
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
        #region ICloneable 成员
        /// <summary>
        /// MemberwiseClone gives a shallow copy. All fields are ints or strings, so changing the
        /// copy's properties does not affect the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion
        /// <summary>
        /// Equality rests on sid alone, so two unsaved records with sid 0 compare equal.
        /// GetHashCode uses the same sid so hashed collections stay consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            ShopInfo doc = obj as ShopInfo;
            if (doc != null && doc.sid == this.sid) return true;
            else return false;
        }
        public override int GetHashCode()
        {
            return this.sid.GetHashCode();
        }
        #region
        /// <summary>
        /// The reader must be on a row that has every column named here, including the mixed-case
        /// addIP, as the SELECT * in GetByID provides. Every column is copied.
        /// </summary>
        internal static ShopInfo PrepareModel(IDataReader dr)
        {
            ShopInfo theInfo = new ShopInfo();
            // sid falls back to 0 when the column is NULL; 0 is the same value an unsaved instance
            // holds.
            theInfo.sid = DbValue.GetInt(dr["sid"]) ?? 0;
            theInfo.userid = DbValue.GetInt(dr["userid"]) ?? 0;
            theInfo.type = DbValue.GetInt(dr["type"]) ?? 0;
            // String columns pass through DbValue.GetString with no default, unlike the numeric
            // columns below.
            theInfo.manager_num = DbValue.GetString(dr["manager_num"]);
            theInfo.shopname = DbValue.GetString(dr["shopname"]);
            theInfo.nature = DbValue.GetInt(dr["nature"]) ?? 0;
            theInfo.sendname = DbValue.GetString(dr["sendname"]);
            theInfo.sendphone = DbValue.GetString(dr["sendphone"]);
            theInfo.sendarea = DbValue.GetString(dr["sendarea"]);
            theInfo.sendprovince = DbValue.GetString(dr["sendprovince"]);
            theInfo.sendcity = DbValue.GetString(dr["sendcity"]);
            theInfo.senddistrict = DbValue.GetString(dr["senddistrict"]);
            theInfo.sendaddress = DbValue.GetString(dr["sendaddress"]);
            theInfo.images = DbValue.GetString(dr["images"]);
            theInfo.addtime = DbValue.GetInt(dr["addtime"]) ?? 0;
            theInfo.addIP = DbValue.GetString(dr["addIP"]);
            // A NULL status maps to 0, the value the property documents as enabled.
            theInfo.status = DbValue.GetInt(dr["status"]) ?? 0;
            theInfo.auditing = DbValue.GetInt(dr["auditing"]) ?? 0;
            // A NULL audit time becomes 0, as do the other numeric fields.
            theInfo.auditingtime = DbValue.GetInt(dr["auditingtime"]) ?? 0;
            theInfo.remark = DbValue.GetString(dr["remark"]);
            return theInfo;
        }
        #endregion
    }
}

/*
 * Maps rows of the zxjy_transfercash table to TransferCashInfo objects and creates new rows for a
 * user task. GetByID runs a parameterised query through AccessDB_MySql and hands the first row to
 * PrepareModel. Insert loads the task's user, that user's bank record and the task model, and
 * stops if any is missing or if GetByID_CK already counts a row for the same merchant and user
 * task. It then inserts the row and reads it back by the returned id. Equality and hashing depend
 * only on id.
 */
using System;
using System.Data;
using System.Text;
using Tools;

namespace UpdateImg.Model
{
    /// <summary>
    /// One row of zxjy_transfercash, with one property per column; instances are filled by
    /// PrepareModel, not by callers through the constructor.
    /// </summary>
    [Serializable]
    public class TransferCashInfo : ICloneable
    {
        private static readonly string SQL_GetByID = "SELECT * FROM zxjy_transfercash WHERE id=?id";
        private static readonly string SQL_GetByID_CK = "SELECT Count(1) FROM zxjy_transfercash WHERE merchantid=?merchantid And usertaskid=?usertaskid";

        /// <summary>
        /// New rows start with transferstatus 1, arrivestatus 0, and addtime as Unix seconds from
        /// the database clock. updatetime, transferbank, transfername, transferimg and excelout are
        /// not listed, so they take whatever the table supplies.
        /// </summary>
        private static readonly string SQL_Insert = @"
INSERT INTO zxjy_transfercash(
buyerid, merchantid, transferstatus, arrivestatus, addtime, usertaskid, money, 
bankid, truename,   ordersn 
) VALUES (
?buyerid, ?merchantid, 1, 0, UNIX_TIMESTAMP( NOW()) , ?usertaskid, ?money, 
?bankid, ?truename,   ?ordersn 
) ; ";

        /// <summary>
        /// Protected, so code outside this class and its subclasses gets instances only through
        /// GetByID or Insert, both of which build them in PrepareModel.
        /// </summary>
        protected TransferCashInfo() { }
        private int _id;
        private int _buyerid;
        private int _merchantid;
        private int _transferstatus;
        private int _arrivestatus;
        private int _addtime;
        private int _updatetime;
        private int _usertaskid;
        /// <summary>
        /// Kept as text, although Insert binds the money parameter as a Double taken from the
        /// task's orderprice.
        /// </summary>
        private string _money;
        private int _bankid;
        private string _truename;
        private string _transferbank;
        private string _transfername;
        private string _ordersn;
        private string _transferimg;
        private int _excelout;
        public Int32 id
        {
            get { return _id; }
            set { _id = value; }
        }
        public Int32 buyerid
        {
            get { return _buyerid; }
            set { _buyerid = value; }
        }
        public Int32 merchantid
        {
            get { return _merchantid; }
            set { _merchantid = value; }
        }
        public Int32 transferstatus
        {
            get { return _transferstatus; }
            set { _transferstatus = value; }
        }
        public Int32 arrivestatus
        {
            get { return _arrivestatus; }
            set { _arrivestatus = value; }
        }
        public Int32 addtime
        {
            get { return _addtime; }
            set { _addtime = value; }
        }
        public Int32 updatetime
        {
            get { return _updatetime; }
            set { _updatetime = value; }
        }
        public Int32 usertaskid
        {
            get { return _usertaskid; }
            set { _usertaskid = value; }
        }
        public string money
        {
            get { return _money; }
            set { _money = value; }
        }
        public Int32 bankid
        {
            get { return _bankid; }
            set { _bankid = value; }
        }
        public string truename
        {
            get { return _truename; }
            set { _truename = value; }
        }
        public string transferbank
        {
            get { return _transferbank; }
            set { _transferbank = value; }
        }
        public string transfername
        {
            get { return _transfername; }
            set { _transfername = value; }
        }
        public string ordersn
        {
            get { return _ordersn; }
            set { _ordersn = value; }
        }
        public string transferimg
        {
            get { return _transferimg; }
            set { _transferimg = value; }
        }
        public Int32 excelout
        {
            get { return _excelout; }
            set { _excelout = value; }
        }
        /// <summary>
        /// Shallow copy; every field is an int or a string, so setting a property on the copy
        /// leaves the original unchanged.
        /// </summary>
        public Object Clone()
        {
            Object clone = this.MemberwiseClone();
            return clone;
        }
        /// <summary>
        /// Only id is compared, so two instances that both still have id 0 count as equal;
        /// GetHashCode hashes id alone to stay consistent with this.
        /// </summary>
        public override bool Equals(object obj)
        {
            TransferCashInfo target = obj as TransferCashInfo;
            if ((target !=null) && (target.id == id))
                return true;
            else
                return false;
        }
        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        /// <summary>
        /// The reader must be on a row that has every column named below; SQL_GetByID's SELECT *
        /// supplies them. An unknown column name makes the reader's indexer throw. A null integer
        /// column becomes 0 through the ?? fallback.
        /// </summary>
        internal static TransferCashInfo PrepareModel(IDataReader dr)
        {
            TransferCashInfo model = new TransferCashInfo();
            model.id = DbValue.GetInt(dr["id"]) ?? 0;
            model.buyerid = DbValue.GetInt(dr["buyerid"]) ?? 0;
            model.merchantid = DbValue.GetInt(dr["merchantid"]) ?? 0;
            model.transferstatus = DbValue.GetInt(dr["transferstatus"]) ?? 0;
            model.arrivestatus = DbValue.GetInt(dr["arrivestatus"]) ?? 0;
            model.addtime = DbValue.GetInt(dr["addtime"]) ?? 0;
            model.updatetime = DbValue.GetInt(dr["updatetime"]) ?? 0;
            model.usertaskid = DbValue.GetInt(dr["usertaskid"]) ?? 0;
            model.money = DbValue.GetString(dr["money"]);
            model.bankid = DbValue.GetInt(dr["bankid"]) ?? 0;
            model.truename = DbValue.GetString(dr["truename"]);
            model.transferbank = DbValue.GetString(dr["transferbank"]);
            model.transfername = DbValue.GetString(dr["transfername"]);
            model.ordersn = DbValue.GetString(dr["ordersn"]);
            model.transferimg = DbValue.GetString(dr["transferimg"]);
            model.excelout = DbValue.GetInt(dr["excelout"]) ?? 0;
            return model;
        }

        /// <summary>
        /// Returns null when no row matches; only the first row is read. The callback assigns the
        /// captured theInfo, which is returned after SelectReader comes back.
        /// </summary>
        public static TransferCashInfo GetByID(int id)
        {
            TransferCashInfo theInfo = null;
            IDataParameter[] pars = { AccessDB_MySql.AddInParam("?id", MySql.Data.MySqlClient.MySqlDbType.Int32, 11, id) };
            AccessDB_MySql.ME.SelectReader(SQL_GetByID, pars, (reader) =>
            {
                if (reader.Read())
                {
                    theInfo = PrepareModel(reader);
                }
            });
            return theInfo;
        }

        /// <summary>
        /// Returns the number of requests for this merchant and user task, not an id. It is 0 when
        /// no row is read, so any value above 0 means a request already exists.
        /// </summary>
        public static int GetByID_CK(UserTask theUserTask, BankListInfo theBank)
        {
            int theID = 0;
            IDataParameter[] pars = { AccessDB_MySql.AddInParam("?merchantid", MySql.Data.MySqlClient.MySqlDbType.Int32, 11, theUserTask.merchantid), AccessDB_MySql.AddInParam("?usertaskid", MySql.Data.MySqlClient.MySqlDbType.Int32, 11, theUserTask.id), AccessDB_MySql.AddInParam("?bankid", MySql.Data.MySqlClient.MySqlDbType.Int32, 11, theBank.id) };
            AccessDB_MySql.ME.SelectReader(SQL_GetByID_CK, pars, (reader) =>
            {
                if (reader.Read())
                {
                    // COUNT(1) always yields one row, so column 0 holds the count; Convert.ToInt32
                    // turns the provider's numeric value into an int.
                    theID = Convert.ToInt32(reader[0]);
                }
            });
            return theID;
        }

        public static Result Insert(UserTask theUserTask)
        {
            // The user comes first because the bank record is looked up by the user's id.
            User theUser = User.GetByID(theUserTask.userid);
            if (theUser == null) return new Result(false, "无效的用户对象或信息不存在");
            BankListInfo theBank = BankListInfo.GetByID2(theUser.id);
            if (theBank == null) return new Result(false, "当前用户缺少本金返现的银行信息");
            // The task model is only checked for existence; none of its fields are used further
            // here.
            TaskModelInfo theTaskModel = TaskModelInfo.GetByID(theUserTask.taskmodelid);
            if (theTaskModel == null) return new Result(false, "无效的任务详情对象或信息不存在");
            // The duplicate check matches merchant and user task, whatever bank account the request
            // went to.
            if (GetByID_CK(theUserTask, theBank) > 0) return new Result(false, "该任务的本金申请已存在，不可重复申请");
            // buyerid and merchantid come from the task, not from theUser. truename is bound as
            // VarChar(20) and ordersn as VarChar(55).
            IDataParameter[] pars = { AccessDB_MySql.AddInParam("?buyerid", MySql.Data.MySqlClient.MySqlDbType.Int32, 11, theUserTask.buyerid), AccessDB_MySql.AddInParam("?merchantid", MySql.Data.MySqlClient.MySqlDbType.Int32, 11, theUserTask.merchantid), AccessDB_MySql.AddInParam("?usertaskid", MySql.Data.MySqlClient.MySqlDbType.Int32, 11, theUserTask.id), AccessDB_MySql.AddInParam("?money", MySql.Data.MySqlClient.MySqlDbType.Double, 20, theUserTask.orderprice), AccessDB_MySql.AddInParam("?bankid", MySql.Data.MySqlClient.MySqlDbType.Int32, 11, theBank.id), AccessDB_MySql.AddInParam("?truename", MySql.Data.MySqlClient.MySqlDbType.VarChar, 20, theBank.truename), AccessDB_MySql.AddInParam("?ordersn", MySql.Data.MySqlClient.MySqlDbType.VarChar, 55, theUserTask.ordersn) };
            int theID = 0;
            // On success, Data is converted to an int and treated as the new row's id; if the call
            // fails, theID stays 0.
            Result theResult = AccessDB_MySql.Execute_More(SQL_Insert, pars, true);
            if (theResult.IsOK)
            {
                theID = Convert.ToInt32(theResult.Data);
            }
            // The row is read back even when theID is 0, so the check below covers both a failed
            // insert and a missing row.
            var theInfo = GetByID(theID);
            // Either failure gives the same generic message, and theResult's own message is not
            // passed on.
            if (theID == 0 || theInfo == null) return new Result(false, "新增记录失败");
            // The Result carries the reloaded model, so the caller sees the values set by the
            // database, such as addtime and the two starting statuses.
            return new Result(true, String.Empty, theInfo);
        }
    }
}

/*
 * Represents one withdrawal row of the zxjy_outcash table and handles its database work: lookup by
 * id, a count of today's requests, a checked insert, deletion of pending rows, and a batch query
 * for transferred rows that still lack a cash log entry. Every read goes through PrepareModel,
 * which maps the current reader row onto a new instance. Insert and Delete pair each row change
 * with a CashLog entry. An insert logs a deduction of the amount and removes the row again if that
 * write fails. A delete logs a matching credit only when the logged deduction equals the amount.
 * Equality and hashing use id alone.
 */
using System;
using System.Collections.Generic;

using System.Data;
using MySql.Data.MySqlClient;
using Tools;

namespace UpdateImg.Model
{
    /// <summary>
    /// 用户返还现金表
    /// </summary>
    [Serializable]
    public class OutCashInfo : ICloneable
    {
        #region Model
        private int _id;
        private double _money;
        private byte _cashtype;
        private string _bankaccount;
        /// <summary>
        /// Holds the value UNIX_TIMESTAMP(NOW()) that SQL_Insert writes, so it counts seconds since
        /// the epoch as seen by the database server.
        /// </summary>
        private int _addtime;
        /// <summary>
        /// Free text compared against literal values: '待确认' is set on insert and required by
        /// Delete, and '已转账' is the value GetList_NotCachLog selects.
        /// </summary>
        private string _status;
        private int _userid;
        private int _updatetime;
        /// <summary>
        /// ID
        /// </summary>
        public int id
        {
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// 提现金额
        /// </summary>
        public double money
        {
            set { _money = value; }
            get { return _money; }
        }
        /// <summary>
        /// 返现类型(0=余额提现)
        /// </summary>
        public byte cashtype
        {
            set { _cashtype = value; }
            get { return _cashtype; }
        }
        /// <summary>
        /// 开户行名称/支付宝账号
        /// </summary>
        public string bankaccount
        {
            set { _bankaccount = value; }
            get { return _bankaccount; }
        }
        /// <summary>
        /// 记录时间
        /// </summary>
        public int addtime
        {
            set { _addtime = value; }
            get { return _addtime; }
        }
        /// <summary>
        /// 操作状态
        /// </summary>
        public string status
        {
            set { _status = value; }
            get { return _status; }
        }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int userid
        {
            set { _userid = value; }
            get { return _userid; }
        }
        /// <summary>
        /// 状态更新时间
        /// </summary>
        public int updatetime
        {
            set { _updatetime = value; }
            get { return _updatetime; }
        }
        #endregion Model
        #region
        private static readonly string SQL_GetByID = "SELECT * FROM zxjy_outcash WHERE id=?id";
        /// <summary>
        /// Returns null when no row has this id, and maps only the first row read.
        /// </summary>
        public static OutCashInfo GetByID(int id)
        {
            OutCashInfo theInfo = null;
            IDataParameter[] paras = new IDataParameter[] 
            {
              AccessDB_MySql.AddInParam("?id",  MySqlDbType.Int32, 11, id)
            };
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
        #region
        /// <summary>
        /// Selects rows with status '已转账' added after ?start whose id does not appear as proid in
        /// any zxjy_cashlog row with updatetime 20.
        /// </summary>
        private static readonly string SQL_GetList_NotCachLog = @"
SELECT *   FROM zxjy_outcash  WHERE id not in ( SELECT proid FROM zxjy_cashlog  WHERE updatetime=20    ) 
AND  `status`='已转账' AND addtime >  UNIX_TIMESTAMP(?start)  ; ";
        //取出在zxjy_cashlog 表中没有被处理过的记录
        public static IList<OutCashInfo> GetList_NotCachLog(DateTime start, bool isDisplay)
        {
            var list = new List<OutCashInfo>();
            // The start time is sent as text at minute precision, so seconds are dropped. A start
            // of 14:30:59 is sent as 14:30, which means rows added from 14:30:00 onward are
            // included.
            IDataParameter[] paras = new IDataParameter[] 
            {
                AccessDB_MySql.AddInParam("?start", MySqlDbType.String, 50, start.ToString("yyyy-MM-dd HH:mm"))
            };
            AccessDB_MySql.ME.SelectReader(SQL_GetList_NotCachLog, paras, reader =>
            {
                while (reader.Read())
                {
                    var theInfo = PrepareModel(reader);
                    // When isDisplay is true, each selected row also gets a cash log deduction of
                    // -money and the outcome is printed. A failed write is logged with the row id,
                    // but it neither stops the loop nor removes the row from the returned list.
                    if (isDisplay == true)
                    {
                        var rsOK = CashLog.Insert_OutCach(theInfo, "提现", theInfo.money * -1, "补加已佣金提现但没有扣减的处理");
                        Console.WriteLine(rsOK.ToString() + "==>" + theInfo.id);
                        if (!rsOK.IsOK) Loger.LogW("GetList_NotCachLog==>" + theInfo.id + "==>" + rsOK.Description);
                    }
                    list.Add(theInfo);
                }
            });
            return list;
        }
        #endregion
        #region
        /// <summary>
        /// Counts the user's rows added since midnight today, with "today" taken from the database
        /// server's clock. Rows of every status are counted.
        /// </summary>
        private static readonly string SQL_GetCurrentDay_RecordCount = "SELECT   COUNT(1)   FROM zxjy_outcash  WHERE userid=?userid  AND addtime > UNIX_TIMESTAMP(  DATE_FORMAT(NOW(), '%Y-%m-%d') ) ";
        public static int GetCurrentDay_RecordCount(User theUser)
        {
            int rsInt = 0;
            IDataParameter[] paras = new IDataParameter[] 
            {
                AccessDB_MySql.AddInParam("?userid", MySqlDbType.Int32, 11, theUser.id), 
            };
            AccessDB_MySql.ME.SelectReader(SQL_GetCurrentDay_RecordCount, paras, reader =>
            {
                if (reader.Read())
                {
                    // COUNT without GROUP BY always yields one row, so a user with no requests
                    // today gets 0.
                    rsInt = Convert.ToInt32(reader[0]);

                }
            });
            return rsInt;
        }
        #endregion
        #region 新增
        /// <summary>
        /// Only money, bankaccount and userid come from the caller. cashtype is fixed to 0, the
        /// status starts as '待确认', and addtime is the server's current Unix time.
        /// </summary>
        private static readonly string SQL_Insert = @"
INSERT INTO  zxjy_outcash  (  money , cashtype, bankaccount, addtime, status, userid ) 
VALUES (   ?money , 0 , ?bankaccount, UNIX_TIMESTAMP(NOW()), '待确认', ?userid ); ";
        public static Result Insert(User theUser, double money, BankListInfo bankInfo)
        {
            // The checks run in order and the first failure is returned: user/bank mismatch,
            // frozen account (Status 1), amount range, remaining balance, then one request per
            // day.
            double min = SystemInfo.OutcashMoney_Min;
            //防止操作中发生改变，
            if (theUser.id != bankInfo.userid) return new Result(false, "当前用户与所提供的银行用户不一至");
            if (theUser.Status == 1) return new Result(false, "账户已被冻结，提现失败");
            // Both bounds are inclusive, so an amount equal to the minimum, or exactly 1000,
            // passes.
            if ((money < min) || (money > 1000)) return new Result(false, "提现金额不能小于" + min + "元或大于1000元");
            // The balance left after withdrawing must stay at or above SystemInfo.DanBaoJin. With
            // Money 500 and DanBaoJin 100, a request of 450 leaves 50 and is refused, while 400
            // leaves exactly 100 and passes.
            if ((theUser.Money - money) < SystemInfo.DanBaoJin) return new Result(false, "刷手金额已达到上限，不可以再提现");
            if (GetCurrentDay_RecordCount(theUser) > 0) return new Result(false, "当前用户在今天内已进行了一次提现申请(一天内只能提现一次)");


            IDataParameter[] paras = new IDataParameter[] 
            {
                AccessDB_MySql.AddInParam("?money",  MySqlDbType.Double, 20, money),
                AccessDB_MySql.AddInParam("?bankaccount",  MySqlDbType.VarChar, 50, bankInfo.bankAccount), 
                AccessDB_MySql.AddInParam("?userid", MySqlDbType.Int32, 11, theUser.id), 
            };
            // The code after this call reads rsNew.Data as the new row's id.
            Result rsNew = AccessDB_MySql.Execute_More(SQL_Insert, paras, true);
            if (rsNew.IsOK)
            {
                int id = Convert.ToInt32(rsNew.Data);
                //写现金日志
                OutCashInfo theInfo = GetByID(id);
                if (theInfo != null)
                {
                    var rsWriteLog = CashLog.Insert_OutCach(theInfo, "提现", theInfo.money * -1, "余额提现");
                    // If the deduction cannot be logged, the new row is deleted and the log
                    // failure is returned. The result of Delete itself is not checked.
                    if (!rsWriteLog.IsOK) { Delete(theInfo); return rsWriteLog; }
                }
            }
            return rsNew;
        }
        #endregion
        #region 删除2015-3-9:删除提现记录
        private static readonly string SQL_Delete = "DELETE FROM zxjy_outcash  WHERE id=?id ;";

        /// <summary>
        /// 删除提现记录接口 需要核实提现单对应的余额是否还在，并写入现金日志
        /// </summary>
        public static Result Delete(OutCashInfo theOutCashInfo)
        {
            //防止操作中发生改变，
            if (theOutCashInfo.status != "待确认") return new Result(false, "该记录不符合删除要求,操作状态不为：待确认");

            // The status check above uses the passed object's status, not a fresh read of the
            // table.
            IDataParameter[] paras = new IDataParameter[]
            { AccessDB_MySql.AddInParam("?id", MySqlDbType.Int32, 11, theOutCashInfo.id) };
            var rs = AccessDB_MySql.Execute_More(SQL_Delete, paras, false);
            //把现金还原
            if (rs.IsOK)
            {
                var theLog = CashLog.GetByOutCash(theOutCashInfo);
                // The credit is written only when the logged change for this row is exactly the
                // negated amount, for example increase -200 for money 200. A missing log, or any
                // other value, leaves the balance alone. The test is an exact double comparison.
                if ((theLog != null) && ((theLog.increase + theOutCashInfo.money) == 0))
                {
                    var rsUpdate = CashLog.Insert_OutCach(theOutCashInfo, "提现", theOutCashInfo.money, "返还已撤消的佣金提现");
                    if (!rsUpdate.IsOK) return rsUpdate;
                }
            }
            // A failed refund write is returned; otherwise the delete result.
            return rs;
        }
        #endregion
        #region ICloneable 成员
        /// <summary>
        /// MemberwiseClone gives a shallow copy. All fields are value types or strings, so the copy
        /// shares nothing mutable.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion
        /// <summary>
        /// Equality rests on id alone, so unsaved instances that still have id 0 all compare equal.
        /// GetHashCode uses the same id so hashed collections stay consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            OutCashInfo doc = obj as OutCashInfo;
            if (doc != null && doc.id == this.id) return true;
            else return false;
        }
        public override int GetHashCode()
        {
            return this.id.GetHashCode();
        }

        #region
        /// <summary>
        /// The reader must be positioned on a row that has every column named here, as the SELECT *
        /// queries provide. NULL numeric columns become 0.
        /// </summary>
        internal static OutCashInfo PrepareModel(IDataReader dr)
        {
            OutCashInfo theInfo = new OutCashInfo();
            theInfo.id = DbValue.GetInt(dr["id"]) ?? 0;
            theInfo.money = DbValue.GetDouble(dr["money"]) ?? 0;
            theInfo.cashtype = DbValue.GetByte(dr["cashtype"]) ?? 0;
            theInfo.bankaccount = DbValue.GetString(dr["bankaccount"]);
            theInfo.addtime = DbValue.GetInt(dr["addtime"]) ?? 0;
            theInfo.status = DbValue.GetString(dr["status"]);
            theInfo.userid = DbValue.GetInt(dr["userid"]) ?? 0;
            theInfo.updatetime = DbValue.GetInt(dr["updatetime"]) ?? 0;

            return theInfo;
        }
        #endregion


    }
}

/*
 * Reads and writes rows of the zxjy_cashlog money ledger through AccessDB_MySql, one row per
 * credit or debit. PrepareModel turns a reader row into a CashLog, and each lookup returns the
 * first matching row or null. Each insert that touches a user first sums that user's existing
 * increase values with GetSumByUser and stores that sum plus the new amount as remoney. It then
 * reads the new row back by id and passes its remoney to User.Update_Money_Score. The updatetime
 * column carries a kind code chosen by each insert rather than a time, and several lookups filter
 * on it.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using System.Text;

namespace UpdateImg.Model
{
    /// <summary>
    /// A ledger row whose identity is its id alone: Equals and GetHashCode both use only id, so two
    /// objects loaded separately for the same row compare equal and hash alike.
    /// </summary>
    public class CashLog : ICloneable
    {
        #region   构造函数
        public CashLog()
        { }
        #endregion  构造函数
        #region Model
        /// <summary>
        /// The backing fields map one to one onto the zxjy_cashlog columns that PrepareModel reads
        /// by the same names.
        /// </summary>
        private int _id;
        private string _type;
        /// <summary>
        /// The balance after this row: the user's earlier sum of increase plus this row's increase.
        /// The system-income inserts store 0 here.
        /// </summary>
        private Double _remoney;
        /// <summary>
        /// The signed amount of this row: a positive value adds to the balance and a negative one
        /// takes from it. GetSumByUser adds these values up across all of a user's rows.
        /// </summary>
        private Double _increase;
        private string _beizhu;
        /// <summary>
        /// Despite its name, the inserts fill this with a kind code: 10 for Insert and the system
        /// inserts, 20 for withdrawals, 30 for evaluation commission and 40 for penalties. Insert2
        /// writes the caller's optType here, and Cancel_Money writes -11.
        /// </summary>
        private int _updatetime;
        private int _addtime;
        /// <summary>
        /// Holds -1 on system-income rows written by Insert_SYS and Insert_SYS2.
        /// </summary>
        private int _userid;
        private int _usertaskid;
        /// <summary>
        /// Holds a different id depending on the kind: the task's proid for task rows, the
        /// withdrawal id for kind 20, the evaluation id for kind 30, and 0 for Insert2 rows.
        /// </summary>
        private int _proid;
        private int _shopid;
        private string _paySN;
        private string _payProvider;
        private int _optUserID;
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string type
        {
            get { return _type; }
            set { _type = value; }
        }
        public Double remoney
        {
            get { return _remoney; }
            set { _remoney = value; }
        }
        public Double increase
        {
            get { return _increase; }
            set { _increase = value; }
        }
        public string beizhu
        {
            get { return _beizhu; }
            set { _beizhu = value; }
        }
        public int updatetime
        {
            get { return _updatetime; }
            set { _updatetime = value; }
        }
        public int addtime
        {
            get { return _addtime; }
            set { _addtime = value; }
        }
        public int userid
        {
            get { return _userid; }
            set { _userid = value; }
        }
        public int usertaskid
        {
            get { return _usertaskid; }
            set { _usertaskid = value; }
        }
        public int proid
        {
            get { return _proid; }
            set { _proid = value; }
        }
        public int shopid
        {
            get { return _shopid; }
            set { _shopid = value; }
        }
        public string paySN
        {
            get { return _paySN; }
            set { _paySN = value; }
        }

        public string payProvider
        {
            get { return _payProvider; }
            set { _payProvider = value; }
        }

        /// <summary>
        /// 操作人
        /// 指系统操作
        /// 没有指明操作人的时候。应该为0
        /// </summary>
        public int optUserID
        {
            get { return _optUserID; }
            set { _optUserID = value; }
        }
        #endregion Model

        #region ICloneable 成员

        /// <summary>
        /// Makes a shallow copy. Every field is a value type or an immutable string, so nothing in
        /// the copy can be changed through the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
        public override bool Equals(object obj)
        {
            CashLog theInfo = obj as CashLog;
            // A null argument or one of another type is unequal. Two unsaved objects that both
            // have id 0 compare equal.
            if (theInfo != null && theInfo.id == this.id)
                return true;
            else
                return false;
        }

        public override int GetHashCode()
        {
            // Hashes only id, so it stays consistent with Equals.
            return id.GetHashCode();
        }

        /// <summary>
        /// money:要撤消的金额
        /// remark
        /// </summary>
        public Tools.Result Cancel_Money(double money, string remark, int optUserID)
        {
            // The owner is loaded fresh by userid because Insert2 needs a User object and later
            // passes it to Update_Money_Score.
            var theUser = User.GetByID(this.userid);
            if (theUser == null) return new Tools.Result(false, "用户不存在");
            // Zero is refused along with positive values, so a reversal always lowers the balance.
            // For example, money -50 for a user whose increases sum to 200 writes remoney 150.
            if (money >= 0) return new Tools.Result(false, "金额应该为负数");
            else
            {
                // isCheck is false because the new row reuses this row's paySN: with the check on,
                // GetByPaySn would find this very row and refuse. The kind -11 marks the reversal,
                // and optUserID records who made it.
                var ret = CashLog.Insert2(theUser, "撤消或充减", money, remark, this.paySN, this.payProvider, -11, optUserID, false);
                return ret;
            }
        }
        /// <summary>
        /// 读取一行数据
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        internal static CashLog PrepareModel(IDataReader dr)
        {
            // The reader must already sit on a row that has every named column, which the SELECT *
            // queries here provide. Numeric columns that come back null become 0 through the ??
            // fallbacks, while string columns take whatever DbValue.GetString returns.
            CashLog theCashLog = new CashLog();
            theCashLog.id = DbValue.GetInt(dr["id"]) ?? default(int);
            theCashLog.type = DbValue.GetString(dr["type"]);
            theCashLog.remoney = DbValue.GetDouble(dr["remoney"]) ?? default(Double);
            theCashLog.increase = DbValue.GetDouble(dr["increase"]) ?? default(Double);
            theCashLog.beizhu = DbValue.GetString(dr["beizhu"]);
            theCashLog.updatetime = DbValue.GetInt(dr["updatetime"]) ?? default(int);
            theCashLog.addtime = DbValue.GetInt(dr["addtime"]) ?? default(int);
            theCashLog.userid = DbValue.GetInt(dr["userid"]) ?? default(int);
            theCashLog.usertaskid = DbValue.GetInt(dr["usertaskid"]) ?? default(int);
            theCashLog.proid = DbValue.GetInt(dr["proid"]) ?? default(int);
            theCashLog.shopid = DbValue.GetInt(dr["shopid"]) ?? default(int);
            theCashLog.paySN = DbValue.GetString(dr["paySN"]);
            theCashLog.payProvider = DbValue.GetString(dr["payProvider"]);
            theCashLog.optUserID = DbValue.GetInt(dr["optUserID"]) ?? default(int);
            return theCashLog;
        }
        #region 获取信息

        #region SQL
        /// <summary>
        /// Every lookup selects all columns so that PrepareModel can read each field by name.
        /// </summary>
        static readonly string SQL_GetByID = "SELECT * FROM zxjy_cashlog WHERE id=?id";
        static readonly string SQL_GetByID2 = "SELECT * FROM zxjy_cashlog WHERE userid=?userid AND usertaskid=?usertaskid AND type=?type ;";
        static readonly string SQL_GetByPaySn = "SELECT * FROM zxjy_cashlog WHERE paySN=?paySN  ;";
        /// <summary>
        /// 给指定的提现申请，提现失败开关，提现成功开关
        /// </summary>
        static readonly string SQL_GetByProID = "SELECT * FROM zxjy_cashlog WHERE updatetime=?updatetime AND proid=?proid  ;";
        /// <summary>
        /// Same as SQL_GetByProID plus a userid filter. GetByProID chooses between the two.
        /// </summary>
        static readonly string SQL_GetByProID_User = "SELECT * FROM zxjy_cashlog WHERE updatetime=?updatetime AND proid=?proid AND userid=?userid ;";
        /// <summary>
        /// 使用类型为20的流水记录
        /// </summary>
        static readonly string SQL_GetByOutCash = "SELECT * FROM zxjy_cashlog WHERE proid=?proid And userid=?userid AND updatetime=20 ;";
        /// <summary>
        /// Sums all of the user's rows whatever their kind, giving the running balance that the
        /// inserts extend. For a user with no rows the SUM yields SQL NULL.
        /// </summary>
        static readonly string SQL_GetSumByUser = "SELECT SUM(increase) FROM zxjy_cashlog WHERE  userid=?userid ";
        #endregion
        /// <summary>
        /// 获取cashlog流水记录
        /// </summary>
        /// <param name="id">流水记录</param>
        /// <returns>cashlog流水记录</returns>
        public static CashLog GetByID(int id)
        {
            CashLog theInfo = null;
            var parms = new IDataParameter[]{ 
                    AccessDB_MySql.AddInParam("?id", MySqlDbType.Int32, 11, id)
                     };
            // The lambda fills the captured theInfo, which is returned once SelectReader has
            // finished.
            AccessDB_MySql.ME.SelectReader(SQL_GetByID, parms, reader =>
            {
                // Only the first row is read. With no match theInfo stays null and null is
                // returned; the other lookups below follow the same pattern.
                if (reader.Read())
                {
                    theInfo = PrepareModel(reader);
                }
            });
            return theInfo;
        }
        /// <summary>
        /// 获取cashlog流水记录
        /// </summary>
        /// <param name="theUser">这条记录，关联到的用户</param>
        /// <param name="theUserTask">这条记录，关联到的任务</param>
        /// <param name="type">流水的类别</param>
        /// <returns>cashlog流水记录</returns>
        public static CashLog GetByID(User theUser, UserTask theUserTask, string type)
        {
            CashLog theInfo = null;
            // type is trimmed before it is bound, so type, theUser and theUserTask must all be
            // non-null.
            var parms = new IDataParameter[]{ 
                AccessDB_MySql.AddInParam("?userid", MySqlDbType.Int32, 11, theUser.id) ,
                 AccessDB_MySql.AddInParam("?usertaskid", MySqlDbType.Int32, 11, theUserTask.id) ,
                 AccessDB_MySql.AddInParam("?type", MySqlDbType.VarChar, 50, type.Trim()) 
                 };
            AccessDB_MySql.ME.SelectReader(SQL_GetByID2, parms, reader =>
            {
                if (reader.Read())
                {
                    theInfo = PrepareModel(reader);
                }
            });
            return theInfo;
        }
        /// <summary>
        /// 获取cashlog流水记录
        /// </summary>
        /// <param name="paySn">这条记录，关联到的交易号</param>
        /// <returns>cashlog流水记录</returns>
        public static CashLog GetByPaySn(string paySn)
        {
            CashLog theInfo = null;
            var parms = new IDataParameter[]{
                AccessDB_MySql.AddInParam("?paySN", MySqlDbType.VarChar, 100, paySn) 
                 };
            // When several rows share a paySN, as they do after Cancel_Money, whichever row the
            // reader yields first is returned.
            AccessDB_MySql.ME.SelectReader(SQL_GetByPaySn, parms, reader =>
            {
                if (reader.Read())
                {
                    theInfo = PrepareModel(reader);
                }
            });
            return theInfo;
        }
        /// <summary>
        /// 获取cashlog流水记录
        /// </summary>
        /// <param name="proid"></param>
        /// <param name="updateType">这个值为20，是为了获取提现申请成功的uodatetime=20</param>
        /// <param name="userID">given, only this user's row is looked for</param>
        /// <returns></returns>
        public static CashLog GetByProID(int proid, int updateType, int? userID = null)
        {
            CashLog theInfo = null;
            // ?userid is always bound, as 0 when no user is given, but only the per-user statement
            // refers to it.
            var parms = new IDataParameter[]{ 
                 AccessDB_MySql.AddInParam("?updatetime", MySqlDbType.Int32, 11, updateType) ,
                AccessDB_MySql.AddInParam("?proid", MySqlDbType.Int32, 11, proid) ,
                AccessDB_MySql.AddInParam("?userid", MySqlDbType.Int32, 11, userID ?? 0)
                 };
            // A null userID matches any user with this proid and kind, which is how Insert_OutCach
            // checks. A given userID narrows the match to that user, as Insert_TaskEvaluate uses
            // it.
            AccessDB_MySql.ME.SelectReader(userID == null ? SQL_GetByProID : SQL_GetByProID_User, parms, reader =>
            {
                if (reader.Read())
                {
                    theInfo = PrepareModel(reader);
                }
            });
            return theInfo;
        }
        /// <summary>
        /// 获取cashlog流水记录
        /// </summary>
        /// <param name="theOutCashInfo">提现的对像</param>
        /// <returns>cashlog流水记录</returns>
        public static CashLog GetByOutCash(OutCashInfo theOutCashInfo)
        {
            CashLog theInfo = null;
            // The withdrawal's id is matched against proid, the column Insert_OutCach fills with
            // it. The kind 20 is fixed inside the statement.
            var parms = new IDataParameter[]{ 
                AccessDB_MySql.AddInParam("?proid", MySqlDbType.Int32, 11, theOutCashInfo.id) ,
                AccessDB_MySql.AddInParam("?userid", MySqlDbType.Int32, 11, theOutCashInfo.userid) 
                 };
            AccessDB_MySql.ME.SelectReader(SQL_GetByOutCash, parms, reader =>
            {
                if (reader.Read())
                {
                    theInfo = PrepareModel(reader);
                }
            });
            return theInfo;
        }

        /// <summary>
        /// 获取用户总收入
        /// </summary>
        /// <param name="theUser">这条记录，关联到的用户</param>
        /// <returns>cashlog流水记录</returns>
        public static Double GetSumByUser(User theUser)
        {
            Double sumCount = 0;
            var parms = new IDataParameter[]{ 
                AccessDB_MySql.AddInParam("?userid", MySqlDbType.Int32, 11, theUser.id) ,

                 };
            AccessDB_MySql.ME.SelectReader(SQL_GetSumByUser, parms, reader =>
            {
                if (reader.Read())
                {
                    try
                    {
                        // The sum keeps its cents.
                        sumCount = Convert.ToDouble( reader[0]);
                    }
                    catch { }
                }
            });
            return sumCount;
        }
        #endregion

        #region 新增
        #region SQL
        /// <summary>
        /// addtime comes from the database clock as Unix seconds, and the kind 10 is written into
        /// updatetime.
        /// </summary>
        static readonly string SQL_Insert = @"
INSERT INTO zxjy_cashlog(type, remoney, increase, beizhu, addtime, updatetime, userid, usertaskid, proid, shopid  ) 
VALUES (?in_type, ?in_remoney, ?in_increase, ?in_beizhu,UNIX_TIMESTAMP(NOW()), 10 , ?in_userid, ?in_usertaskid, ?in_proid, ?in_shopid   ); ";
        /// <summary>
        /// Unlike SQL_Insert, the kind comes from ?updatetime, and the paySN, payProvider and
        /// optUserID columns are filled.
        /// </summary>
        static readonly string SQL_Insert2 = @"
INSERT INTO zxjy_cashlog(type, remoney, increase, beizhu, addtime, updatetime, userid, usertaskid, proid, shopid , paySN , payProvider , optUserID) 
VALUES (?in_type, ?in_remoney, ?in_increase, ?in_beizhu,UNIX_TIMESTAMP(NOW()), ?updatetime , ?in_userid, ?in_usertaskid, ?in_proid, ?in_shopid , ?paySN , ?payProvider , ?optUserID );  ";

        /// <summary>
        /// 新增系统收入
        /// </summary>
        static readonly string SQL_Insert_SYS = @"
INSERT INTO zxjy_cashlog(type, remoney, increase, beizhu, addtime, updatetime, userid, usertaskid, proid, shopid  ) 
VALUES (?in_type, ?in_remoney, ?in_increase, ?in_beizhu,UNIX_TIMESTAMP(NOW()), 10 , -1 , ?in_usertaskid, ?in_proid, ?in_shopid   );  ";

        /// <summary>
        /// 新增用户提现成功记录
        /// </summary>
        static readonly string SQL_Insert_OutCach = @"
INSERT INTO zxjy_cashlog(type, remoney, increase, beizhu, addtime, updatetime, userid , proid) 
VALUES (?in_type, ?in_remoney, ?in_increase, ?in_beizhu,UNIX_TIMESTAMP(NOW()), 20  , ?in_userid , ?in_proid  );  ";
        /// <summary>
        /// 新增用户任务评价
        /// </summary>
        static readonly string SQL_Insert_TaskEvaluate = @"
INSERT INTO zxjy_cashlog(type, remoney, increase, beizhu, addtime, updatetime, userid , usertaskid , proid) 
VALUES (?in_type, ?in_remoney, ?in_increase, ?in_beizhu,UNIX_TIMESTAMP(NOW()), 30  , ?in_userid , ?usertaskid,  ?in_proid  );  ";

        /// <summary>
        /// Type and remark are both fixed as literals and the kind is 40, so Insert_Schedual binds
        /// neither type nor beizhu. The task id is bound as ?usertaskid, not ?in_usertaskid.
        /// </summary>
        static readonly string SQL_Insert_Schedual = @"
INSERT INTO zxjy_cashlog(type, remoney, increase, beizhu, addtime, updatetime, userid , usertaskid , proid) 
VALUES ('工单处罚', ?in_remoney, ?in_increase, '工单处罚',UNIX_TIMESTAMP(NOW()), 40  , ?in_userid , ?usertaskid,  ?in_proid  );  ";
        #endregion

        /// <summary>
        /// 用于用户充值，打赏，提现
        /// </summary>
        /// <param name="theUser"></param>
        /// <param name="theUserTask"></param>
        /// <param name="type"></param>
        /// <param name="increase"></param>
        /// <param name="beizhu"></param>
        /// <returns></returns>
        public static Tools.Result Insert(User theUser, UserTask theUserTask, string type, double increase, string beizhu)
        {
            // A row with the same user, task and trimmed type counts as already written, so a
            // repeat call is refused before any money moves.
            if (GetByID(theUser, theUserTask, type) != null)
            {
                return new Tools.Result(false, "流水记录(cashlog)已存在,不可以重复添加");
            }
            // remoney is built from the summed increases, not from the user's stored money. For
            // example, earlier increases of 100 and -30 sum to 70, so an increase of 20 stores
            // remoney 90.
            Double beforeMoney = GetSumByUser(theUser);
            Double changeMoney = beforeMoney + increase;
            IDataParameter[] parms = new IDataParameter[]{
                AccessDB_MySql.AddInParam("?in_type",MySqlDbType.VarChar,20,type) ,
                AccessDB_MySql.AddInParam("?in_remoney",MySqlDbType.Double ,20,changeMoney) ,
                AccessDB_MySql.AddInParam("?in_increase",MySqlDbType.Double ,20,increase) ,
                AccessDB_MySql.AddInParam("?in_beizhu",MySqlDbType.VarChar ,255,beizhu) ,
                AccessDB_MySql.AddInParam("?in_userid",MySqlDbType.Int32 ,11,theUser.id) ,
                AccessDB_MySql.AddInParam("?in_usertaskid",MySqlDbType.Int32 ,11,theUserTask.id) ,
                AccessDB_MySql.AddInParam("?in_proid",MySqlDbType.Int32 ,11,theUserTask.proid) ,
                AccessDB_MySql.AddInParam("?in_shopid",MySqlDbType.Int32 ,11,theUserTask.shopid) 
            };
            int id = 0;
            // ret.Data is taken as the new row's id. When the execute fails, id stays 0.
            var ret = AccessDB_MySql.Execute_More(SQL_Insert, parms, true);
            if (ret.IsOK)
            {
                id = Convert.ToInt32(ret.Data);
            }

            // Reading the row back confirms it exists and supplies remoney as stored. Either a
            // zero id or a missing row ends in the failure result.
            var post = GetByID(id);
            if (id == 0 || post == null) return new Tools.Result(false, "新增记录失败");
            // The stored remoney, not the local changeMoney, is passed to Update_Money_Score
            // together with the user's current Score.
            theUser.Update_Money_Score(post.remoney, theUser.Score);
            // The new CashLog travels back as the result's data.
            return new Tools.Result(true, String.Empty, post, 0);

        }
        /// <summary>
        /// 充值，充减，
        /// </summary>
        /// <param name="theUser"></param>
        /// <param name="type"></param>
        /// <param name="increase"></param>
        /// <param name="beizhu"></param>
        /// <param name="optType">1-在线支付  </param>
        /// <returns></returns>
        public static Tools.Result Insert2(User theUser, string type, double increase, string beizhu, string paySn, string payProvider, int optType, int optUserID, bool isCheck = true)
        {
            // The paySN duplicate check runs only when isCheck is true and paySn is non-empty.
            // Rows with an empty or null paySn can therefore repeat freely.
            if (isCheck)
            {
                if (!String.IsNullOrEmpty(paySn))
                {
                    if (GetByPaySn(paySn) != null)
                    {
                        return new Tools.Result(false, "交易号已存在,不可以重复添加");
                    }
                }
            }
            Double beforeMoney = GetSumByUser(theUser);
            Double changeMoney = beforeMoney + increase;
            IDataParameter[] parms = new IDataParameter[]{
                AccessDB_MySql.AddInParam("?in_type",MySqlDbType.VarChar,20,type) ,
                AccessDB_MySql.AddInParam("?in_remoney",MySqlDbType.Double ,20,changeMoney) ,
                AccessDB_MySql.AddInParam("?in_increase",MySqlDbType.Double ,20,increase) ,
                AccessDB_MySql.AddInParam("?in_beizhu",MySqlDbType.VarChar ,255,beizhu) ,
                AccessDB_MySql.AddInParam("?in_userid",MySqlDbType.Int32 ,11,theUser.id) ,
                AccessDB_MySql.AddInParam("?in_usertaskid",MySqlDbType.Int32 ,11,0) ,
                AccessDB_MySql.AddInParam("?in_proid",MySqlDbType.Int32 ,11,0) ,
                AccessDB_MySql.AddInParam("?in_shopid",MySqlDbType.Int32 ,11,0) ,
                AccessDB_MySql.AddInParam("?paySN",MySqlDbType.VarChar ,255,paySn) ,
                AccessDB_MySql.AddInParam("?payProvider",MySqlDbType.VarChar ,255,payProvider) ,
                AccessDB_MySql.AddInParam("?updatetime",MySqlDbType.Int32 ,11,optType) ,
                AccessDB_MySql.AddInParam("?optUserID",MySqlDbType.Int32 ,11,optUserID) 
            };
            int id = 0;
            var ret = AccessDB_MySql.Execute_More(SQL_Insert2, parms, true);
            if (ret.IsOK)
            {
                id = Convert.ToInt32(ret.Data);
            }

            // The read-back and balance update follow the same steps as Insert.
            var post = GetByID(id);
            if (id == 0 || post == null) return new Tools.Result(false, "新增记录失败");
            theUser.Update_Money_Score(post.remoney, theUser.Score);
            return new Tools.Result(true, String.Empty, post, 0);

        }


        /// <summary>
        /// 系统收入
        /// </summary>
        /// <param name="theUserTask"></param>
        /// <param name="type"></param>
        /// <param name="increase"></param>
        /// <param name="beizhu"></param>
        /// <returns></returns>
        public static Tools.Result Insert_SYS(UserTask theUserTask, string type, double increase, string beizhu)
        {
            // System income belongs to no user: remoney is fixed at 0, the statement stores userid
            // -1, and no sum is taken. No user's money is updated, and there is no duplicate
            // check.
            Double changeMoney = 0;
            IDataParameter[] parms = new IDataParameter[]{
                AccessDB_MySql.AddInParam("?in_type",MySqlDbType.VarChar,20,type) ,
                AccessDB_MySql.AddInParam("?in_remoney",MySqlDbType.Double ,20,changeMoney) ,
                AccessDB_MySql.AddInParam("?in_increase",MySqlDbType.Double ,20,increase) ,
                AccessDB_MySql.AddInParam("?in_beizhu",MySqlDbType.VarChar ,255,beizhu) ,
                AccessDB_MySql.AddInParam("?in_usertaskid",MySqlDbType.Int32 ,11,theUserTask.id) ,
                AccessDB_MySql.AddInParam("?in_proid",MySqlDbType.Int32 ,11,theUserTask.proid) ,
                AccessDB_MySql.AddInParam("?in_shopid",MySqlDbType.Int32 ,11,theUserTask.shopid) 
            };
            int id = 0;
            var ret = AccessDB_MySql.Execute_More(SQL_Insert_SYS, parms, true);
            if (ret.IsOK)
            {
                id = Convert.ToInt32(ret.Data);
            }

            var post = GetByID(id);
            if (id == 0 || post == null) return new Tools.Result(false, "新增记录失败");
            return new Tools.Result(true, String.Empty, post, 0);

        }
        /// <summary>
        /// Writes the same row as Insert_SYS but takes raw task, product and shop ids in place of a
        /// UserTask.
        /// </summary>
        public static Tools.Result Insert_SYS2(int userTaskID, string type, double increase, string beizhu, int proid, int shopid)
        {
            Double changeMoney = 0;
            IDataParameter[] parms = new IDataParameter[]{
                AccessDB_MySql.AddInParam("?in_type",MySqlDbType.VarChar,20,type) ,
                AccessDB_MySql.AddInParam("?in_remoney",MySqlDbType.Double ,20,changeMoney) ,
                AccessDB_MySql.AddInParam("?in_increase",MySqlDbType.Double ,20,increase) ,
                AccessDB_MySql.AddInParam("?in_beizhu",MySqlDbType.VarChar ,255,beizhu) ,
                AccessDB_MySql.AddInParam("?in_usertaskid",MySqlDbType.Int32 ,11,userTaskID) ,
                AccessDB_MySql.AddInParam("?in_proid",MySqlDbType.Int32 ,11,proid) ,
                AccessDB_MySql.AddInParam("?in_shopid",MySqlDbType.Int32 ,11,shopid) 
            };
            int id = 0;
            var ret = AccessDB_MySql.Execute_More(SQL_Insert_SYS, parms, true);
            if (ret.IsOK)
            {
                id = Convert.ToInt32(ret.Data);
            }

            var post = GetByID(id);
            if (id == 0 || post == null) return new Tools.Result(false, "新增记录失败");
            return new Tools.Result(true, String.Empty, post, 0);

        }

        /// <summary>
        /// 提现处理结果
        /// </summary>
        /// <param name="theOutCash">关联到的提现对像</param>
        /// <param name="type">操作类型</param>
        /// <param name="increase"></param>
        /// <param name="beizhu"></param>
        /// <returns></returns>
        public static Tools.Result Insert_OutCach(OutCashInfo theOutCash, string type, double increase, string beizhu)
        {
            // The withdrawal's owner is loaded so that the balance can be summed and passed on for
            // that user.
            User theUser = User.GetByID(theOutCash.userid);
            if (theUser == null) return new Tools.Result(false, "提现的用户信息不存在");
            // Only one kind-20 debit may exist per withdrawal id; the refund that OutCashInfo.Delete
            // writes (a positive increase) is let through.
            var log = GetByProID(theOutCash.id, 20);
            if (log != null && increase < 0) return new Tools.Result(false, "提现申请已存在不可重复提交");
            Double beforeMoney = GetSumByUser(theUser);
            // A withdrawal debit passes a negative increase. For example, a sum of 300 and an
            // increase of -100 store remoney 200.
            Double changeMoney = beforeMoney + increase;
            IDataParameter[] parms = new IDataParameter[]{
                AccessDB_MySql.AddInParam("?in_type",MySqlDbType.VarChar,20,type) ,
                AccessDB_MySql.AddInParam("?in_remoney",MySqlDbType.Double ,20,changeMoney) ,
                AccessDB_MySql.AddInParam("?in_increase",MySqlDbType.Double ,20,increase) ,
                AccessDB_MySql.AddInParam("?in_beizhu",MySqlDbType.VarChar ,255,beizhu) ,
                AccessDB_MySql.AddInParam("?in_userid",MySqlDbType.Int32 ,11,theUser.id) ,
                AccessDB_MySql.AddInParam("?in_proid",MySqlDbType.Int32 ,11,theOutCash.id)
            };
            int id = 0;
            var ret = AccessDB_MySql.Execute_More(SQL_Insert_OutCach, parms, true);
            if (ret.IsOK)
            {
                id = Convert.ToInt32(ret.Data);
            }
            var post = GetByID(id);
            if (id == 0 || post == null) return new Tools.Result(false, "新增记录失败");
            theUser.Update_Money_Score(post.remoney, theUser.Score);
            return new Tools.Result(true, String.Empty, post, 0);
        }

        /// <summary>
        /// 任务评价佣金（商家）
        /// </summary>
        /// <param name="theTaskEvaluate">关联到的任务评价对像</param>
        /// <param name="type">操作类型</param>
        /// <param name="increase"></param>
        /// <param name="beizhu"></param>
        /// <returns></returns>
        public static Tools.Result Insert_TaskEvaluate(TaskEvaluateInfo theTaskEvaluate, string type, double increase, string beizhu)
        {
            // The commission row is written for the seller named by sellerid.
            User theUser = User.GetByID(theTaskEvaluate.sellerid);
            if (theUser == null) return new Tools.Result(false, "商家用户信息不存在");
            // The check looks at proid, kind 30 and the seller, so the buyer's row from
            // Insert_TaskEvaluate2 for the same evaluation does not make this method refuse.
            var log = GetByProID(theTaskEvaluate.id, 30, theUser.id);
            if (log != null) return new Tools.Result(false, "任务评价佣金已存在不可重复提交");
            Double beforeMoney = GetSumByUser(theUser);
            Double changeMoney = beforeMoney + increase;
            IDataParameter[] parms = new IDataParameter[]{
                AccessDB_MySql.AddInParam("?in_type",MySqlDbType.VarChar,20,type) ,
                AccessDB_MySql.AddInParam("?in_remoney",MySqlDbType.Double ,20,changeMoney) ,
                AccessDB_MySql.AddInParam("?in_increase",MySqlDbType.Double ,20,increase) ,
                AccessDB_MySql.AddInParam("?in_beizhu",MySqlDbType.VarChar ,255,beizhu) ,
                AccessDB_MySql.AddInParam("?in_userid",MySqlDbType.Int32 ,11,theUser.id) ,
                AccessDB_MySql.AddInParam("?usertaskid",MySqlDbType.Int32 ,11,theTaskEvaluate.usertaskid) ,
                AccessDB_MySql.AddInParam("?in_proid",MySqlDbType.Int32 ,11,theTaskEvaluate.id) 
            };
            int id = 0;
            var ret = AccessDB_MySql.Execute_More(SQL_Insert_TaskEvaluate, parms, true);
            if (ret.IsOK)
            {
                id = Convert.ToInt32(ret.Data);
            }
            var post = GetByID(id);
            if (id == 0 || post == null) return new Tools.Result(false, "新增记录失败");
            theUser.Update_Money_Score(post.remoney, theUser.Score);
            return new Tools.Result(true, String.Empty, post, 0);
        }

        public static Tools.Result Insert_TaskEvaluate2(TaskEvaluateInfo theTaskEvaluate, string type, double increase, string beizhu)
        {
            // Writes the same row as Insert_TaskEvaluate but for the user in doid. There is no
            // duplicate check here, so calling it twice writes two rows.
            User theUser = User.GetByID(theTaskEvaluate.doid);
            if (theUser == null) return new Tools.Result(false, "刷手用户信息不存在");
            Double beforeMoney = GetSumByUser(theUser);
            Double changeMoney = beforeMoney + increase;
            IDataParameter[] parms = new IDataParameter[]{
                AccessDB_MySql.AddInParam("?in_type",MySqlDbType.VarChar,20,type) ,
                AccessDB_MySql.AddInParam("?in_remoney",MySqlDbType.Double ,20,changeMoney) ,
                AccessDB_MySql.AddInParam("?in_increase",MySqlDbType.Double ,20,increase) ,
                AccessDB_MySql.AddInParam("?in_beizhu",MySqlDbType.VarChar ,255,beizhu) ,
                AccessDB_MySql.AddInParam("?in_userid",MySqlDbType.Int32 ,11,theUser.id) ,
                AccessDB_MySql.AddInParam("?usertaskid",MySqlDbType.Int32 ,11,theTaskEvaluate.usertaskid) ,
                AccessDB_MySql.AddInParam("?in_proid",MySqlDbType.Int32 ,11,theTaskEvaluate.id) 
            };
            int id = 0;
            var ret = AccessDB_MySql.Execute_More(SQL_Insert_TaskEvaluate, parms, true);
            if (ret.IsOK)
            {
                id = Convert.ToInt32(ret.Data);
            }
            var post = GetByID(id);
            if (id == 0 || post == null) return new Tools.Result(false, "新增记录失败");
            theUser.Update_Money_Score(post.remoney, theUser.Score);
            return new Tools.Result(true, String.Empty, post, 0);
        }




        /// <summary>
        /// 工单处罚
        /// </summary>
        /// <param name="theUserTask"></param>
        /// <param name="increase"></param>
        /// <returns></returns>
        public static Tools.Result Insert_Schedual(UserTask theUserTask, double increase)
        {
            // The penalty lands on the task's own user. With no duplicate check, each call writes
            // another kind-40 row.
            User theUser = User.GetByID(theUserTask.userid);
            if (theUser == null) return new Tools.Result(false, "无效的用户信息");
            Double beforeMoney = GetSumByUser(theUser);
            // A negative increase reduces the balance. For example, a sum of 80 and an increase of
            // -20 store remoney 60.
            Double changeMoney = beforeMoney + increase;
            IDataParameter[] parms = new IDataParameter[]{
                AccessDB_MySql.AddInParam("?in_remoney",MySqlDbType.Double ,20,changeMoney) ,
                AccessDB_MySql.AddInParam("?in_increase",MySqlDbType.Double ,20,increase) ,
                AccessDB_MySql.AddInParam("?in_userid",MySqlDbType.Int32 ,11,theUser.id) ,
                AccessDB_MySql.AddInParam("?usertaskid",MySqlDbType.Int32 ,11,theUserTask.id) ,
                AccessDB_MySql.AddInParam("?in_proid",MySqlDbType.Int32 ,11,theUserTask.proid) 
            };
            int id = 0;
            var ret = AccessDB_MySql.Execute_More(SQL_Insert_Schedual, parms, true);
            if (ret.IsOK)
            {
                id = Convert.ToInt32(ret.Data);
            }
            var post = GetByID(id);
            if (id == 0 || post == null) return new Tools.Result(false, "新增记录失败");
            theUser.Update_Money_Score(post.remoney, theUser.Score);
            return new Tools.Result(true, String.Empty, post, 0);

        }
        #endregion


    }

}

/*
 * Represents one row of the zxjy_user table as a mutable object and carries the database
 * operations that read or change such rows. Rows become instances through PrepareModel, which maps
 * a data reader row into fields and substitutes fixed fallbacks for null columns; GetByID runs the
 * select and hands the reader to it. Instance methods key their parameterized MySQL statements on
 * the object's id and run them through AccessDB_MySql. Update_Money_Score copies its new values
 * into the object only after the database reports success. Equality and hashing rest on id alone,
 * so a clone and a reloaded row of one user compare equal.
 */
using System;
using System.Text;
using System.Data;
using UpdateImg;
using Tools;
using MySql.Data.MySqlClient;

namespace UpdateImg.Model
{
    /// <summary>
    /// 用户基本
    /// </summary>
    [Serializable]
    public class User : ICloneable
    {
        /// <summary>
        /// Protected, so code outside this class and its subclasses cannot construct a User
        /// directly; PrepareModel is how rows become instances here.
        /// </summary>
        protected User() { }

        /// <summary>
        /// Backing fields for the public properties below. Each property is a plain get/set with no
        /// validation, so any range or meaning a value has is set by the database and by
        /// PrepareModel's null fallbacks, not here.
        /// </summary>
        private int _id ;
        private string _Username ;
        private string _PassWord ;
        private string _NickName ;
        private string _MyPhoto ;
        private string _Email ;
        private int _emailActive ;
        private string _QQToken;
        private double _Money ;
        private string _MinLi ;
        private int _VipLv ;
        private int _VipBuyTime ;
        private int _VipStopTime ; 
        /// <summary>
        /// 是否加入保护计划
        /// </summary>
        private byte _JoinProtectPlan;
        /// <summary>
        /// 加入保护计划时间
        /// </summary>
        private int _JoinProtectPlanTime;
        /// <summary>
        /// 主人加入保护计划余额
        /// </summary>
        private string _JoinProtectPlanMoney;
        private int _Score ;
        private int _Experience ;
        private string _Phon ;
        private int _PhonActive ;
        private string _Question ;
        private string _Answer ;
        private string _TrueName ;
        private byte _Sex ;
        private int _IdNumber ;
        private string _RegIp ;
        private int _RegTime ;
        private string _LoginIp ;
        private int _LoginTime ;
        private int _Status;
        private int _Opend;
        private string _SafePwd;
        private byte _ExamPass;
        private byte _PlaceOtherLogin;
        private byte _AuthPerson;
        private byte _AuthPersonStep1;
        private byte _AuthPersonStep2;
        private int _SpreadMoney;
        private int _forget;
        private int _maxtask;
        private int _parentid;
        private int _ispromoter;
        private int _bond;
        private int _ShowStatus;
        private int _iscommission;
        private string _wechat;
        /// <summary>
        /// 用户ID
        /// </summary>
        public int id
        {
          get { return _id; }
          set { _id=value; }
        }
        /// <summary>
        /// 用户名
        /// </summary>
        public string Username
        {
          get { return _Username; }
          set { _Username=value; }
        }
        /// <summary>
        /// 登录密码
        /// </summary>
        public string PassWord
        {
          get { return _PassWord; }
          set { _PassWord=value; }
        }
        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName
        {
          get { return _NickName; }
          set { _NickName=value; }
        }
        /// <summary>
        /// 头像路径
        /// </summary>
        public string MyPhoto
        {
          get { return _MyPhoto; }
          set { _MyPhoto=value; }
        }
        /// <summary>
        /// 邮箱地址
        /// </summary>
        public string Email
        {
          get { return _Email; }
          set { _Email=value; }
        }
        /// <summary>
        /// 邮箱激活状态
        /// </summary>
        public int emailActive
        {
          get { return _emailActive; }
          set { _emailActive=value; }
        }
        /// <summary>
        /// QQ令牌
        /// </summary>
        public string QQToken
        {
            get { return _QQToken; }
            set { _QQToken = value; }
        }
        /// <summary>
        /// 货币金额
        /// </summary>
        public double Money
        {
          get { return _Money; }
          set { _Money=value; }
        }
        /// <summary>
        /// 货币类型
        /// </summary>
        public string MinLi
        {
          get { return _MinLi; }
          set { _MinLi=value; }
        }
        /// <summary>
        /// 用户VIP当前等级
        /// </summary>
        public int VipLv
        {
          get { return _VipLv; }
          set { _VipLv=value; }
        }
        /// <summary>
        /// VIP购买时间
        /// </summary>
        public int VipBuyTime
        {
          get { return _VipBuyTime; }
          set { _VipBuyTime=value; }
        }
        /// <summary>
        /// VIP到期时间
        /// </summary>
        public int VipStopTime
        {
          get { return _VipStopTime; }
          set { _VipStopTime=value; }
        }
        /// <summary>
        /// 是否加入保护计划
        /// </summary>
        public byte JoinProtectPlan
        {
            get { return _JoinProtectPlan; }
            set { _JoinProtectPlan = value; }
        }
        /// <summary>
        /// 加入保护计划时间
        /// </summary>
        public int JoinProtectPlanTime
        {
            get { return _JoinProtectPlanTime; }
            set { _JoinProtectPlanTime = value; }
        }
        /// <summary>
        /// VIP保护计划金额
        /// </summary>
        public string JoinProtectPlanMoney
        {
            get { return _JoinProtectPlanMoney; }
            set { _JoinProtectPlanMoney = value; }
        } 
        /// <summary>
        /// 积分
        /// </summary>
        public int Score
        {
          get { return _Score; }
          set { _Score=value; }
        }
        /// <summary>
        /// 用户经验积分
        /// </summary>
        public int Experience
        {
          get { return _Experience; }
          set { _Experience=value; }
        }
        /// <summary>
        /// 手机号码
        /// </summary>
        public string Phon
        {
          get { return _Phon; }
          set { _Phon=value; }
        }
        /// <summary>
        /// 手机激活状态
        /// </summary>
        public int PhonActive
        {
          get { return _PhonActive; }
          set { _PhonActive=value; }
        }
        /// <summary>
        /// 密码找回问题
        /// </summary>
        public string Question
        {
          get { return _Question; }
          set { _Question=value; }
        }
        /// <summary>
        /// 密码找回答案
        /// </summary>
        public string Answer
        {
            get { return _Answer; }
          set { _Answer=value; }
        }
        /// <summary>
        /// 姓名
        /// </summary>
        public string TrueName
        {
          get { return _TrueName; }
          set { _TrueName=value; }
        }
        /// <summary>
        /// 性别：0保密，1男 2女
        /// </summary>
        public byte Sex
        {
          get { return _Sex; }
          set { _Sex=value; }
        }
        /// <summary>
        /// 身份证号码（编号类型为身份证）
        /// </summary>
        public int IdNumber
        {
          get { return _IdNumber; }
          set { _IdNumber=value; }
        }
        /// <summary>
        /// 注册IP
        /// </summary>
        public string RegIp
        {
          get { return _RegIp; }
          set { _RegIp=value; }
        }
        /// <summary>
        /// 注册时间
        /// </summary>
        public int RegTime
        {
          get { return _RegTime; }
          set { _RegTime=value; }
        }
        /// <summary>
        /// 登录IP
        /// </summary>
        public string LoginIp
        {
          get { return _LoginIp; }
          set { _LoginIp=value; }
        }
        /// <summary>
        /// 登录时间
        /// </summary>
        public int LoginTime
        {
          get { return _LoginTime; }
          set { _LoginTime=value; }
        }
        /// <summary>
        /// 用户状态（0-未激活 1-正常 -1锁定的禁止交易）
        /// </summary>
        public int Status
        {
            get { return _Status; }
            set { _Status = value; }
        }
        /// <summary>
        /// 手机交易开关(0-关闭 1-可用)
        /// </summary>
        public int Opend
        {
            get { return _Opend; }
            set { _Opend = value; }
        }
        /// <summary>
        /// 交易密码
        /// </summary>
        public string SafePwd
        {
            get { return _SafePwd; }
            set { _SafePwd = value; }
        }
        /// <summary>
        /// 考试是否合格
        /// </summary>
        public byte ExamPass
        {
            get { return _ExamPass; }
            set { _ExamPass = value; }
        }
        /// <summary>
        /// 异地登录是否开启0否 1开启
        /// </summary>
        public byte PlaceOtherLogin
        {
            get { return _PlaceOtherLogin; }
            set { _PlaceOtherLogin = value; }
        }
        /// <summary>
        /// 是否通过 实名认证
        /// </summary>
        public byte AuthPerson
        {
            get { return _AuthPerson; }
            set { _AuthPerson = value; }
        }

        public byte AuthPersonStep1
        {
            get { return _AuthPersonStep1; }
            set { _AuthPersonStep1 = value; }
        }

        public byte AuthPersonStep2
        {
            get { return _AuthPersonStep2; }
            set { _AuthPersonStep2 = value; }
        }
        public int SpreadMoney
        {
            get { return _SpreadMoney; }
            set { _SpreadMoney = value; }
        }
        public int forget
        {
            get { return _forget; }
            set { _forget = value; }
        }
        public int maxtask
        {
            get { return _maxtask; }
            set { _maxtask = value; }
        }
        public int parentid
        {
            get { return _parentid; }
            set { _parentid = value; }
        }
        public int ispromoter
        {
            get { return _ispromoter; }
            set { _ispromoter = value; }
        }
        public int bond
        {
            get { return _bond; }
            set { _bond = value; }
        }
        public int ShowStatus
        {
            get { return _ShowStatus; }
            set { _ShowStatus = value; }
        }
        public int iscommission
        {
            get { return _iscommission; }
            set { _iscommission = value; }
        }
        public string wechat
        {
            get { return _wechat; }
            set { _wechat = value; }
        }

        #region ICloneable
        /// <summary>
        /// MemberwiseClone makes a shallow copy: every field value goes into a new User, and both
        /// objects share the same immutable strings, so setting a property on the clone leaves the
        /// original untouched.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion

        #region Object

        /// <summary>
        /// Two users are equal when the other object is a User (or a subclass) with the same id. No
        /// other field is compared, so a stale copy and a freshly loaded row for id 7 are equal
        /// even if their Money differs.
        /// </summary>
        public override bool Equals(object obj)
        {
            User o = obj as User;
            // A null or non-User argument makes the as-cast yield null, and the method returns
            // false. Two users whose id fell back to -1 in PrepareModel also count as equal.
            if (o != null && o.id == id) 
                return true;
            else return false;
        }
        /// <summary>
        /// Hashes only id, matching Equals, so users can serve as keys in dictionaries and hash
        /// sets. Changing id after a user has been added to such a collection leaves the entry
        /// under its old hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.id.GetHashCode(); 
        }
        #endregion

        #region 线程效能

        /// <summary>
        /// 修改资金，积分
        /// </summary>
        /// <param name="money"></param>
        /// <param name="score"></param>
        /// <returns></returns>
        public Result Update_Money_Score(double money, int score)
        {
            // Binds ?id from this object and the two new values. The statement assigns the columns
            // directly, so money and score are the new totals, not amounts to add.
            IDataParameter[] ps = new IDataParameter[]{
                AccessDB_MySql.AddInParam("?id", MySqlDbType.Int32, 11, this.id),
                AccessDB_MySql.AddInParam("?Money", MySqlDbType.Double, 0, money),
                AccessDB_MySql.AddInParam("?Score", MySqlDbType.Double, 0, score),
            };

            // The one Result returned here decides whether the object is updated and is also
            // handed back to the caller.
            var optRes = AccessDB_MySql.Execute_More(SQL_Update_Money_Score, ps, false);
            // For example, with Money at 100 and a call of (150, 20), a successful run leaves both
            // the row and this object at Money 150 and Score 20. A failed run leaves the object at
            // 100.
            if (optRes.IsOK)
            {
                this.Money = money;
                this.Score = score;
            }

            return optRes;
        }
        /// <summary>
        /// Changes only the rows whose id matches ?id; if none matches, nothing is changed.
        /// </summary>
        static readonly string SQL_Update_Money_Score = "UPDATE zxjy_user SET Money=?Money , Score=?Score  WHERE id=?id";

      

        /// <summary>
        /// 后台修改
        /// </summary>
        /// <param name="money"></param>
        /// <param name="paySn"></param>
        /// <param name="payProvider"></param>
        /// <param name="remark"></param>
        /// <param name="optUserID"></param>
        /// <returns></returns>
        public Result Recharge(double money, string paySn, string payProvider, string remark, int optUserID)
        {
            // Fixed label passed to CashLog.Insert2 in the slot after the user; it marks the entry
            // as a backend recharge.
            string strPaytime = "后台充值";

            // All the work goes to CashLog.Insert2. It receives this user, the amount, remark,
            // payment serial and provider, the RECHARGE cash type, the operator's user ID and
            // true. This method neither checks the amount nor changes Money itself, and returns
            // Insert2's Result unchanged.
            Result optRes = CashLog.Insert2(this,
                strPaytime,
                money,
                remark,
                paySn,
                payProvider,
               CashType.RECHARGE,
                optUserID,
                true);

            return optRes;
        }
          

        /// <summary>
        /// 检测该会员是否在50天内领取过这个商品的任务，或在30天内领取过这个店铺的任务
        /// </summary>
        /// <param name="shopID"></param>
        /// <param name="proID"></param>
        /// <returns></returns>
        public bool CheckUserFromMoreTasks(int shopID, int proID)
        {
            // Starts as true, meaning no conflicting task was found. It turns false only when one
            // of the two counts is positive, and stays true if the reader yields no row.
            bool rsCheck = true;
            IDataParameter[] ps;

            ps = new IDataParameter[]{
                     AccessDB_MySql.AddInParam("?shopid", MySqlDbType.Int32, 11, shopID),
                    AccessDB_MySql.AddInParam("?proid", MySqlDbType.Int32, 11, proID),
                    AccessDB_MySql.AddInParam("?userid", MySqlDbType.Int32, 11, this.id),
            };


            // Both SELECT statements go out as one batch, so the reader holds two result sets:
            // first the product count over 50 days, then the shop count over 30 days.
            AccessDB_MySql.ME.SelectReader(
                SQL_CheckUserFromMoreTasks,
                ps,
                reader =>
                {
                    if (reader.Read())
                    {
                        int rnCount = System.Convert.ToInt32(reader[0]);
                        // A recent task on the same product settles the answer, so the callback
                        // returns early and the shop count is never read.
                        if(rnCount > 0)
                        {
                            rsCheck = false;
                            return ;
                        }
                         
                        // NextResult moves to the second statement's result; if it is absent, the
                        // product check alone decides. Example: a product count of 0 and a shop
                        // count of 2 give false, and two counts of 0 give true.
                        if (reader.NextResult())
                        {
                            if (reader.Read())
                            {
                                rnCount = System.Convert.ToInt32(reader[0]);
                                if (rnCount > 0) rsCheck = false;
                            }
                        } 
                    }
                });

            // rsCheck is set inside the callback through the captured local and read here once
            // SelectReader has returned.
            return rsCheck;
        }
        /// <summary>
        /// addtime is compared with the UNIX_TIMESTAMP of now minus the interval, so the window is
        /// counted in epoch seconds on the database server's clock. Both statements also filter on
        /// userid, so only this user's tasks are counted.
        /// </summary>
        static readonly string SQL_CheckUserFromMoreTasks = @"
SELECT COUNT(1) FROM zxjy_usertask   WHERE addtime > UNIX_TIMESTAMP ( DATE_ADD(NOW() ,INTERVAL -50 DAY) ) AND proid=?proid AND userid=?userid ; 
SELECT COUNT(1) FROM zxjy_usertask   WHERE addtime > UNIX_TIMESTAMP ( DATE_ADD(NOW() ,INTERVAL -30 DAY) ) AND shopid=?shopid AND userid=?userid ;  ";


        /// <summary>
        /// 检测该会员是否被限制在50天内对TA领取过这个店铺的任务
        /// </summary>
        /// <param name="shopID"></param>
        /// <returns></returns>
        public bool CheckUserFromMoreTasks2(int shopID)
        {
 

            // Same pattern as CheckUserFromMoreTasks, but with a single count for the shop alone
            // over 50 days.
            bool rsCheck = true;
            IDataParameter[] ps;

            ps = new IDataParameter[]{
                     AccessDB_MySql.AddInParam("?shopid", MySqlDbType.Int32, 11, shopID),
                   
                    AccessDB_MySql.AddInParam("?userid", MySqlDbType.Int32, 11, this.id),
            };


            AccessDB_MySql.ME.SelectReader(
                SQL_CheckUserFromMoreTasks2,
                ps,
                reader =>
                {
                    if (reader.Read())
                    {
                        int rnCount = System.Convert.ToInt32(reader[0]);
                        // True when the count is zero or less; any task for this shop inside the
                        // window makes it false. If no row is read, the starting value of true
                        // stands.
                        rsCheck = (rnCount <= 0);
                    }
                });

            return rsCheck;
        }
        static readonly string SQL_CheckUserFromMoreTasks2 = @"
SELECT COUNT(1) FROM zxjy_usertask   WHERE addtime > UNIX_TIMESTAMP ( DATE_ADD(NOW() ,INTERVAL -50 DAY) ) AND shopid=?shopid AND userid=?userid ;  ";



       
        #endregion

        #region 通用查询

        /// <summary>
        /// Builds a User from the reader's current row. The caller must have moved the reader onto
        /// a row, and the query must return every column named here, because each one is looked up
        /// by name. Null columns fall back like this: id and IdNumber to -1, Status to 1, bond to
        /// 30, other numbers and bytes to 0, and strings to whatever DbValue.GetString returns.
        /// </summary>
        internal static User PrepareModel(IDataReader dr)
        {
            User theInfo = new User();
            theInfo.id = DbValue.GetInt(dr["id"]) ?? -1;
            theInfo.Username = DbValue.GetString(dr["Username"]);
            theInfo.PassWord = DbValue.GetString(dr["PassWord"]);
            theInfo.NickName = DbValue.GetString(dr["NickName"]);
            theInfo.MyPhoto = DbValue.GetString(dr["MyPhoto"]);
            theInfo.Email = DbValue.GetString(dr["Email"]);
            theInfo.emailActive = DbValue.GetInt(dr["emailActive"]) ?? 0;
            theInfo.QQToken = DbValue.GetString(dr["QQToken"]);
            // Money is passed to DbValue.GetDouble in the column's string form, and becomes 0.0
            // when that yields null.
            theInfo.Money = DbValue.GetDouble(dr["Money"].ToString()) ?? 0.0d;
            theInfo.MinLi = DbValue.GetString(dr["MinLi"]);
            theInfo.VipLv = DbValue.GetInt(dr["VipLv"]) ?? 0;
            theInfo.VipBuyTime = DbValue.GetInt(dr["VipBuyTime"]) ?? 0;
            theInfo.VipStopTime = DbValue.GetInt(dr["VipStopTime"]) ?? 0;
            theInfo.JoinProtectPlan = DbValue.GetByte(dr["JoinProtectPlan"]) ?? 0;
            theInfo.JoinProtectPlanTime = DbValue.GetInt(dr["JoinProtectPlanTime"]) ?? 0;
            theInfo.JoinProtectPlanMoney = DbValue.GetString(dr["JoinProtectPlanMoney"]);
            theInfo.Score = DbValue.GetInt(dr["Score"]) ?? 0;
            theInfo.Experience = DbValue.GetInt(dr["Experience"]) ?? 0;
            theInfo.Phon = DbValue.GetString(dr["Phon"]);
            theInfo.PhonActive = DbValue.GetInt(dr["PhonActive"]) ?? 0;
            theInfo.Question = DbValue.GetString(dr["Question"]);
            theInfo.Answer = DbValue.GetString(dr["Answer"]);
            theInfo.TrueName = DbValue.GetString(dr["TrueName"]);
            theInfo.Sex = DbValue.GetByte(dr["Sex"]) ?? 0;
            // IdNumber is an int here, and a null column gives -1 rather than 0.
            theInfo.IdNumber = DbValue.GetInt(dr["IdNumber"]) ?? -1;
            theInfo.RegIp = DbValue.GetString(dr["RegIp"]);
            theInfo.RegTime = DbValue.GetInt(dr["RegTime"]) ?? 0;
            theInfo.LoginIp = DbValue.GetString(dr["LoginIp"]);
            theInfo.LoginTime = DbValue.GetInt(dr["LoginTime"]) ?? 0;
            // A null Status becomes 1, the normal state in the property's own legend, rather than
            // 0.
            theInfo.Status = DbValue.GetInt(dr["Status"]) ?? 1;
            theInfo.Opend = DbValue.GetInt(dr["Opend"]) ?? 0;
            theInfo.SafePwd = DbValue.GetString(dr["SafePwd"]);
            theInfo.ExamPass =DbValue.GetByte(dr["ExamPass"]) ?? 0;
            theInfo.PlaceOtherLogin = DbValue.GetByte(dr["PlaceOtherLogin"]) ?? 0;
            theInfo.AuthPerson = DbValue.GetByte(dr["AuthPerson"]) ?? 0;
            theInfo.AuthPersonStep1 = DbValue.GetByte(dr["AuthPersonStep1"]) ?? 0;
            theInfo.AuthPersonStep2 = DbValue.GetByte(dr["AuthPersonStep2"]) ?? 0;
            theInfo.SpreadMoney = DbValue.GetInt(dr["SpreadMoney"]) ?? 0;
            theInfo.forget = DbValue.GetInt(dr["forget"]) ?? 0;
            theInfo.maxtask = DbValue.GetInt(dr["maxtask"]) ?? 0;
            theInfo.parentid = DbValue.GetInt(dr["parentid"]) ?? 0;
            theInfo.ispromoter = DbValue.GetInt(dr["ispromoter"]) ?? 0;
            // bond falls back to 30, not 0, when the column is null.
            theInfo.bond = DbValue.GetInt(dr["bond"]) ?? 30;
            theInfo.ShowStatus = DbValue.GetInt(dr["ShowStatus"]) ?? 0;
            theInfo.iscommission = DbValue.GetInt(dr["iscommission"]) ?? 0;
            theInfo.wechat = DbValue.GetString(dr["wechat"]);
            return theInfo;


        }


        /// <summary>
        /// Loads the user whose id column matches. Returns null when no row matches, so callers
        /// must check the result before using it.
        /// </summary>
        public static User GetByID(int id)
        {

            IDataParameter[] ps;
            User theInfo = null;

            ps = new IDataParameter[]{
                 AccessDB_MySql.AddInParam("?id", MySqlDbType.Int32, 11, id),
            };

              AccessDB_MySql.ME.SelectReader(
                SQL_GetByID,
                ps,
                reader =>
                {
                    // Only the first row is mapped; any further rows are ignored.
                    if (reader.Read())
                    {
                        theInfo = UpdateImg.Model.User.PrepareModel(reader);
                    }
                });
            return theInfo;
         


        }

        /// <summary>
        /// SELECT * returns every column of the row, and PrepareModel needs them because it reads
        /// each one by name.
        /// </summary>
        static readonly string SQL_GetByID = "SELECT * FROM zxjy_user WHERE id=?id";

        #endregion

        #region 提现相关

        /// <summary>
        /// 更改该佣金转账用户的状态
        /// </summary>
        /// <returns></returns>
        public static Result Update_UserStatusToNotPayPrincipal(int status)
        {
            // Only the new status value is bound. The query alone picks which users change, not
            // the caller.
            IDataParameter[] ps = new IDataParameter[]{
                AccessDB_MySql.AddInParam("?Status", MySqlDbType.Int32, 11, status),
            };

            // Returns the execution Result unchanged. User objects already in memory keep their
            // old Status.
            var optRes = AccessDB_MySql.Execute_More(SQL_Update_Status, ps, false);
            return optRes;
        }

        /// <summary>
        /// Picks the merchant IDs of transfers with transferstatus at most 1, added before 00:00
        /// today on the server, with a positive amount and non-null order number, bank and name.
        /// The merchant's user row must exist with opend equal to 1. The inner select sits inside a
        /// derived table because MySQL does not let an UPDATE read its own target table in a plain
        /// subquery.
        /// </summary>
        static readonly string SQL_Update_Status = @"
UPDATE zxjy_user SET Status=?Status WHERE id IN ( 
    SELECT  id FROM ( 
        SELECT A.merchantid as id FROM zxjy_transfercash  A 
        LEFT JOIN zxjy_user B ON B.id=A.merchantid 
        LEFT JOIN zxjy_usertask C ON C.id = A.usertaskid
        WHERE  A.transferstatus <= 1  AND  A.addtime < UNIX_TIMESTAMP( DATE_FORMAT( NOW() , '%Y-%m-%d 00:00') )  
        AND A.money > 0 AND A.ordersn IS NOT NULL AND A.transferbank IS NOT NULL AND transfername IS NOT NULL
        AND A.merchantid IS NOT NULL   And   B.id IS NOT NULL AND B.opend= 1     )  A 
) ; ";



        #endregion

    }
}

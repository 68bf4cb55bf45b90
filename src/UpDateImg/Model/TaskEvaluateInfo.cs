using System;
using System.Data;
using MySql.Data.MySqlClient;
using Tools;

namespace UpdateImg.Model
{
    /// <summary>
    /// 评价任务 (zxjy_taskevaluate): a review that the merchant (sellerid) asks of the buyer (doid)
    /// of a user task. iscommission is what the merchant pays for it and the buyer earns.
    /// doing: 0 published, 2 done, 3 given up; a done or given-up review is not changed again.
    /// </summary>
    public class TaskEvaluateInfo
    {
        /// <summary>文字评价佣金</summary>
        private static readonly double Commission_Text = 1;
        /// <summary>带图评价佣金</summary>
        private static readonly double Commission_Img = 2;

        private static readonly string SQL_Insert = @"
INSERT INTO zxjy_taskevaluate(usertaskid, sellerid, doid, iscommission, isbyimg, content, imgcontent, doing, addtime, updatetime)
VALUES (?usertaskid, ?sellerid, ?doid, ?iscommission, ?isbyimg, ?content, ?imgcontent, 0, UNIX_TIMESTAMP(NOW()), UNIX_TIMESTAMP(NOW())) ; ";
        private static readonly string SQL_Update_doing = "UPDATE zxjy_taskevaluate SET doing=?doing , updatetime=UNIX_TIMESTAMP(NOW()) WHERE id=?id AND doing<2 ; ";

        protected TaskEvaluateInfo()
        {
        }

        #region 基本属性

        private int _id;
        /// <summary>获取或设置 </summary>
        public int id { get { return _id; } set { _id = value; } }

        private int _usertaskid;
        /// <summary>刷手任务ID</summary>
        public int usertaskid { get { return _usertaskid; } set { _usertaskid = value; } }

        private int _sellerid;
        /// <summary>商家ID</summary>
        public int sellerid { get { return _sellerid; } set { _sellerid = value; } }

        private int _doid;
        /// <summary>评价的刷手ID</summary>
        public int doid { get { return _doid; } set { _doid = value; } }

        private double _iscommission;
        /// <summary>评价佣金</summary>
        public double iscommission { get { return _iscommission; } set { _iscommission = value; } }

        #endregion 基本属性

        static internal TaskEvaluateInfo PrepareModel(IDataReader dr)
        {
            TaskEvaluateInfo p = new TaskEvaluateInfo();
            p.id = (DbValue.GetInt(dr["id"]) ?? 0);
            p.usertaskid = (DbValue.GetInt(dr["usertaskid"]) ?? 0);
            p.sellerid = (DbValue.GetInt(dr["sellerid"]) ?? 0);
            p.doid = (DbValue.GetInt(dr["doid"]) ?? 0);
            p.iscommission = (DbValue.GetDouble(dr["iscommission"]) ?? 0);
            return p;
        }

        private static readonly string SQL_GetByID = "SELECT * FROM zxjy_taskevaluate WHERE id=?id";

        /// <summary>
        /// Returns null when no row has this id.
        /// </summary>
        public static TaskEvaluateInfo GetByID(int id)
        {
            TaskEvaluateInfo theInfo = null;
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
        /// 商家发布评价任务: the merchant is charged first (CashLog.Insert refuses a second charge
        /// for the same user task, and so a second review of it), then the review is stored for
        /// the task's buyer and the platform credited.
        /// </summary>
        public static Result Insert(UserTask theUserTask, bool isByImg, string content, string imgContent)
        {
            User theSeller = User.GetByID(theUserTask.merchantid);
            if (theSeller == null) return new Result(false, "商家用户信息不存在");

            double commission = isByImg ? Commission_Img : Commission_Text;
            var rlt = CashLog.Insert(theSeller, theUserTask, "评价任务佣金", commission * -1, "商家发布评价任务扣除佣金");
            if (!rlt.IsOK) return rlt;

            IDataParameter[] parms = new IDataParameter[] {
                AccessDB_MySql.AddInParam("?usertaskid", MySqlDbType.Int32, 11, theUserTask.id),
                AccessDB_MySql.AddInParam("?sellerid", MySqlDbType.Int32, 11, theUserTask.merchantid),
                AccessDB_MySql.AddInParam("?doid", MySqlDbType.Int32, 11, theUserTask.userid),
                AccessDB_MySql.AddInParam("?iscommission", MySqlDbType.Double, 20, commission),
                AccessDB_MySql.AddInParam("?isbyimg", MySqlDbType.Int32, 11, isByImg ? 1 : 0),
                AccessDB_MySql.AddInParam("?content", MySqlDbType.Text, 0, content),
                AccessDB_MySql.AddInParam("?imgcontent", MySqlDbType.Text, 0, imgContent),
            };
            int entityID = 0;
            var r = AccessDB_MySql.Execute_More(SQL_Insert, parms, true);
            if (r.IsOK) { entityID = Convert.ToInt32(r.Data); }
            TaskEvaluateInfo retInfo = GetByID(entityID);
            if (entityID == 0 || retInfo == null) return new Result(false, "新增记录失败");

            //平台佣金添加
            CashLog.Insert_SYS2(theUserTask.id, "平台佣金", commission, "收取商家发布评价任务佣金", retInfo.id, 0);
            return new Result(true, string.Empty, retInfo);
        }

        /// <summary>
        /// 修改评价任务状态 (3 放弃). Refused once the review is done or given up.
        /// </summary>
        public Result Update_doing(int doing)
        {
            IDataParameter[] parms = new IDataParameter[] {
                AccessDB_MySql.AddInParam("?id", MySqlDbType.Int32, 11, id),
                AccessDB_MySql.AddInParam("?doing", MySqlDbType.Int32, 11, doing),
            };
            return AccessDB_MySql.Execute_More(SQL_Update_doing, parms, false);
        }

        /// <summary>
        /// 完成评价任务: marks the review done (2) and the user task evaluated (status 5), pays the
        /// buyer the review commission and books it as a platform expense. Answers the buyer's
        /// payment.
        /// </summary>
        public Result Update_doing_OK2()
        {
            UserTask theUserTask = UserTask.GetByID(usertaskid);
            if (theUserTask == null) return new Result(false, "操作终止,任务不存在(" + usertaskid + ")");

            var ss = Update_doing(2);
            if (!ss.IsOK) return ss;

            theUserTask.Update_TaskEvaluate();
            var rlt = CashLog.Insert_TaskEvaluate2(this, "评价任务佣金", iscommission, "完成评价任务获得佣金");
            if (rlt.IsOK)
            {
                CashLog.Insert_SYS2(usertaskid, "平台佣金", iscommission * -1, "支付刷手评价任务佣金", id, 0);
            }
            return rlt;
        }
    }
}

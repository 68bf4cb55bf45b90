/*
 * Loads, updates, creates and deletes rows of the zxjy_usertask table through AccessDB_MySql,
 * using parameterized MySQL statements. In this file objects are created only by PrepareModel,
 * which maps a data reader row and is used by GetByID. The instance update methods write the row
 * matching id and copy the new values into the object only when the write reports success. Insert
 * runs a chain of checks on the user, merchant and task, writes the row, reloads it, raises
 * counters on three related tables and posts two CashLog entries. Delete reverses a row that has
 * not started, refunding through CashLog and lowering the same counters.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using Tools;

namespace UpdateImg.Model
{
    /// <summary>
    /// Clone gives a shallow copy, and Equals and GetHashCode depend on id alone, so a clone and
    /// its source compare equal.
    /// </summary>
    public class UserTask : ICloneable
    {
        /// <summary>
        /// Sets status and flag for one row by id and always overwrites remark with the fixed text
        /// in the statement.
        /// </summary>
        private static string SQL_Update_Satatu = "UPDATE zxjy_usertask SET status=?status , flag=?flag , remark='自动完成订单' WHERE id=?id; ";

        /// <summary>
        /// Multi-table update: orderprice becomes price times auction from the task model row
        /// joined on taskmodelid. With the LEFT JOIN and no matching model row, B's columns are
        /// NULL, so the product is NULL.
        /// </summary>
        private static string SQL_Update_OrderPice = "UPDATE zxjy_usertask A LEFT JOIN zxjy_taskmodel B ON A.taskmodelid= b.id " +
            " SET A.orderprice = B.price * B.auction   WHERE A.id=?userTaskid";
        /// <summary>
        /// Unlike SQL_Update_Satatu, this leaves remark and flag unchanged.
        /// </summary>
        private static string SQL_Update_TaskEvaluate = "UPDATE zxjy_usertask SET status=?status ,showpicbtn=?showpicbtn  WHERE id=?id ;";
        /// <summary>
        /// Callers in this file get instances from PrepareModel rather than building them directly.
        /// </summary>
        protected UserTask()
        {
        }

        #region 基本属性

        private int _id;
        /// <summary>获取或设置 </summary>
        public int id { get { return _id; } set { _id = value; } }

        private string _tasksn;
        /// <summary>获取或设置 </summary>
        public string tasksn { get { return _tasksn; } set { _tasksn = value; } }

        private int _userid;
        /// <summary>获取或设置 </summary>
        public int userid { get { return _userid; } set { _userid = value; } }

        private int _shopid;
        /// <summary>获取或设置 </summary>
        public int shopid { get { return _shopid; } set { _shopid = value; } }

        private int _taskid;
        /// <summary>获取或设置 </summary>
        public int taskid { get { return _taskid; } set { _taskid = value; } }

        private int _status;
        /// <summary>获取或设置 </summary>
        public int status { get { return _status; } set { _status = value; } }

        /// <summary>
        /// Insert fills both addtime and updatetime from UNIX_TIMESTAMP(NOW()), so these hold
        /// seconds since the Unix epoch.
        /// </summary>
        private int _addtime;
        /// <summary>获取或设置 </summary>
        public int addtime { get { return _addtime; } set { _addtime = value; } }

        private int _updatetime;
        /// <summary>获取或设置 </summary>
        public int updatetime { get { return _updatetime; } set { _updatetime = value; } }

        private int _buyerid;
        /// <summary>获取或设置 </summary>
        public int buyerid { get { return _buyerid; } set { _buyerid = value; } }

        private int _tasktimeid;
        /// <summary>获取或设置 </summary>
        public int tasktimeid { get { return _tasktimeid; } set { _tasktimeid = value; } }

        private int _taskmodelid;
        /// <summary>获取或设置 </summary>
        public int taskmodelid { get { return _taskmodelid; } set { _taskmodelid = value; } }

        private string _tasktwoimg;
        /// <summary>获取或设置 </summary>
        public string tasktwoimg { get { return _tasktwoimg; } set { _tasktwoimg = value; } }

        private string _ordersn;
        /// <summary>获取或设置 </summary>
        public string ordersn { get { return _ordersn; } set { _ordersn = value; } }

        private int _proid;
        /// <summary>获取或设置 </summary>
        public int proid { get { return _proid; } set { _proid = value; } }

        private string _orderimg;
        /// <summary>获取或设置 </summary>
        public string orderimg { get { return _orderimg; } set { _orderimg = value; } }

        /// <summary>
        /// Kept as a string: Insert writes theModel.price through a VarChar parameter, and
        /// Update_OrderPice recomputes it in the database only.
        /// </summary>
        private string _orderprice;
        /// <summary>获取或设置 </summary>
        public string orderprice { get { return _orderprice; } set { _orderprice = value; } }

        private string _paytype;
        /// <summary>获取或设置 </summary>
        public string paytype { get { return _paytype; } set { _paytype = value; } }

        private int _flag;
        /// <summary>获取或设置 </summary>
        public int flag { get { return _flag; } set { _flag = value; } }

        /// <summary>
        /// Read as a double by PrepareModel, but Insert sends it to the database as a string
        /// through a VarChar parameter.
        /// </summary>
        private double _commission;
        /// <summary>获取或设置 </summary>
        public double commission { get { return _commission; } set { _commission = value; } }

        private string _expressnum;
        /// <summary>获取或设置 </summary>
        public string expressnum { get { return _expressnum; } set { _expressnum = value; } }

        private int _merchantid;
        /// <summary>获取或设置 </summary>
        public int merchantid { get { return _merchantid; } set { _merchantid = value; } }

        private string _remark;
        /// <summary>获取或设置 </summary>
        public string remark { get { return _remark; } set { _remark = value; } }

        private int _showpicbtn;
        /// <summary>获取或设置 </summary>
        public int showpicbtn { get { return _showpicbtn; } set { _showpicbtn = value; } }

        private int _complaint;
        /// <summary>获取或设置 </summary>
        public int complaint { get { return _complaint; } set { _complaint = value; } }

        #endregion 基本属性

        #region ICloneable 成员

        public object Clone()
        {
            // Every field is a value type or an immutable string, so changing a property on the
            // copy does not affect the source.
            return this.MemberwiseClone();
        }

        #endregion ICloneable 成员

        #region Equals 和 GetHashCode 方法

        public override bool Equals(object obj)
        {
            UserTask p = obj as UserTask;
            // Only id is compared, so two objects with the same id are equal even if every other
            // field differs, and two rows not yet loaded (id 0) are equal as well.
            if (p != null && p.id == this.id) return true;

            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the same id that Equals compares, so equal objects hash alike in dictionaries
            // and sets.
            return this.id.GetHashCode();
        }

        #endregion Equals 和 GetHashCode 方法

        #region 用户操作领域

        /// <summary>
        /// The id of this object selects the row. The in-memory status and flag change only after a
        /// successful write, so a failed call leaves the object as it was.
        /// </summary>
        public Result Update_Satatu(int status, int flag)
        {
            IDataParameter[] parms = new IDataParameter[] {
                AccessDB_MySql.AddInParam("?id",  MySqlDbType.Int32, 11, id) ,
                AccessDB_MySql.AddInParam("?status",  MySqlDbType.Int32, 11, status) ,
                AccessDB_MySql.AddInParam("?flag",  MySqlDbType.Int32, 11, flag ),

            };
            // The false flag is the one Insert sets to true when it needs the new auto-increment
            // id back in Data.
            var ss = AccessDB_MySql.Execute_More(SQL_Update_Satatu, parms, false);
            if (ss.IsOK)
            {
                this.status = status;
                this.flag = flag;
            }
            return ss;
        }

        #endregion 用户操作领域


        /// <summary>
        /// Only the database row changes. The orderprice of this object stays stale until the row
        /// is reloaded with GetByID.
        /// </summary>
        public Result Update_OrderPice()
        {
            IDataParameter[] parms = new IDataParameter[] {
                AccessDB_MySql.AddInParam("?userTaskid",  MySqlDbType.Int32, 11, this.id ),
            };
            var ss = AccessDB_MySql.Execute_More(SQL_Update_OrderPice, parms, false);
            return ss;
        }

        /// <summary>
        /// Called with no arguments, it sets status 5 and showpicbtn 0. The in-memory values follow
        /// only on success, as in Update_Satatu.
        /// </summary>
        public Result Update_TaskEvaluate(int status = 5, int showpicbtn = 0)
        {
            IDataParameter[] parms = new IDataParameter[] {
                AccessDB_MySql.AddInParam("?id",  MySqlDbType.Int32, 11, id) ,
                AccessDB_MySql.AddInParam("?status",  MySqlDbType.Int32, 11, status) ,
                AccessDB_MySql.AddInParam("?showpicbtn",  MySqlDbType.Int32, 11, showpicbtn ),

            };
            var ss = AccessDB_MySql.Execute_More(SQL_Update_TaskEvaluate, parms, false);
            if (ss.IsOK)
            {
                this.status = status;
                this.showpicbtn = showpicbtn;
            }
            return ss;
        }

        /// <summary>
        /// The caller must already have advanced the reader to a row with Read. Null integer and
        /// double columns become 0, and string columns are taken as DbValue.GetString returns them.
        /// </summary>
        static internal UserTask PrepareModel(IDataReader dr)
        {
            UserTask p = new UserTask();
            p.id = (DbValue.GetInt(dr["id"]) ?? 0); //记录
            p.tasksn = DbValue.GetString(dr["tasksn"]);
            p.userid = (DbValue.GetInt(dr["userid"]) ?? 0);
            p.shopid = (DbValue.GetInt(dr["shopid"]) ?? 0);
            p.taskid = (DbValue.GetInt(dr["taskid"]) ?? 0);
            p.status = (DbValue.GetInt(dr["status"]) ?? 0);
            p.addtime = (DbValue.GetInt(dr["addtime"]) ?? 0);
            p.updatetime = (DbValue.GetInt(dr["updatetime"]) ?? 0);
            p.buyerid = (DbValue.GetInt(dr["buyerid"]) ?? 0);
            p.tasktimeid = (DbValue.GetInt(dr["tasktimeid"]) ?? 0);
            p.taskmodelid = (DbValue.GetInt(dr["taskmodelid"]) ?? 0);
            p.tasktwoimg = DbValue.GetString(dr["tasktwoimg"]);
            p.ordersn = DbValue.GetString(dr["ordersn"]);
            p.proid = (DbValue.GetInt(dr["proid"]) ?? 0);
            p.orderimg = DbValue.GetString(dr["orderimg"]);
            p.orderprice = DbValue.GetString(dr["orderprice"]);
            p.paytype = DbValue.GetString(dr["paytype"]);
            p.flag = (DbValue.GetInt(dr["flag"]) ?? 0);
            p.commission = (DbValue.GetDouble(dr["commission"]) ?? 0);
            p.expressnum = DbValue.GetString(dr["expressnum"]);
            p.merchantid = (DbValue.GetInt(dr["merchantid"]) ?? 0);
            p.remark = DbValue.GetString(dr["remark"]);
            p.showpicbtn = (DbValue.GetInt(dr["showpicbtn"]) ?? 0);
            p.complaint = (DbValue.GetInt(dr["complaint"]) ?? 0);

            return p;
        }

        #region 常用静态方法

        private static readonly string SQL_GetByID = "SELECT * FROM zxjy_usertask WHERE id=?id";

        /// <summary>
        /// Returns null when no row matches. Only the first row the reader yields is mapped.
        /// </summary>
        public static UserTask GetByID(int id)
        {
            UserTask theInfo = null;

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
        /// 刷手是否有未完成的订单
        /// </summary>
        /// <param name="userID"></param>
        /// <returns> 大于0为真 ,等于0 为假 </returns>
        private static readonly string SQL_GetOverTimeNotEndByUser = "SELECT  COUNT(1) as cc FROM zxjy_usertask WHERE  status <4  AND  userid=?userid   ; ";

        /// <summary>
        /// Counts every row of the user whose status is below 4. No time condition is applied.
        /// Insert refuses a new task whenever the count is above 0.
        /// </summary>
        public static int GetOverTimeNotEndByUser(int userID)
        {
            int cc = 0;
            IDataParameter[] parms = new IDataParameter[] { AccessDB_MySql.AddInParam("?userid", MySqlDbType.Int32, 11, userID) };
            AccessDB_MySql.ME.SelectReader(SQL_GetOverTimeNotEndByUser, parms, delegate (IDataReader reader)
            {
                if (reader.Read())
                {
                    // COUNT always returns exactly one row, so Read succeeds. Convert.ToInt32
                    // narrows the 64-bit count MySQL returns.
                    cc = Convert.ToInt32(reader[0]);
                }
            });
            return cc;
        }
        #endregion 常用静态方法

        #region 数据库添加删除操作

        /// <summary>
        /// 添加任务记录
        /// </summary>
        /// <param name="theUser"></param>
        /// <param name="theTask"></param>
        /// <param name="tasksn">任务编号</param>
        /// <param name="commission">佣金</param>
     private static readonly  string SQL_Insert =@"
INSERT INTO zxjy_usertask(
tasksn, userid, shopid, taskid, status, addtime, updatetime, buyerid, tasktimeid, taskmodelid,proid ,
orderprice , flag , commission ,merchantid  
) VALUES (
?in_tasksn, ?in_userid, ?in_shopid, ?in_taskid, ?in_status, UNIX_TIMESTAMP(NOW()) , UNIX_TIMESTAMP(NOW()) ,?in_buyerid, ?n_tasktimeid, ?in_taskmodelid,?in_proid  ,
?orderprice , 0 , ?commission , ?merchantid   ) ;  ";
        /// <summary>
        /// Batch run after a successful insert: it raises qrnumber on the task and takenumber on
        /// the model and time rows, one each.
        /// </summary>
        private static readonly string SQL_AddTaskNumber = @"
UPDATE zxjy_task SET qrnumber= qrnumber+1 WHERE id=?taskid ;
UPDATE zxjy_taskmodel SET takenumber=takenumber+1 WHERE id=?modelid ;
UPDATE zxjy_tasktime SET takenumber= takenumber+1 WHERE id=?timeid ; ";
        /// <summary>
        /// Checks run in order, and the first failure returns a failed Result before anything is
        /// written: the serial, buyer, merchant and balance, then model and time, frozen user, free
        /// slots, repeat-merchant rule, unfinished tasks and time slice. On success, Data holds the
        /// reloaded row.
        /// </summary>
        public static Result Insert(User theUser, TaskInfo theTask, string tasksn, double commission)
        {
            // An empty or null serial is rejected before any database lookup.
            if (string.IsNullOrEmpty(tasksn)) return new Result(false, "分配任务失败：无效的任务编号");

            // The buyer record is looked up by the user's id. Its own id, not the user's, is what
            // goes into buyerid.
            BindbuyerInfo buyerInfo = BindbuyerInfo.GetByID2(theUser.id);
            if (buyerInfo == null) return new Result(false, "刷手信息无效(" + theUser.id + ")");

            User theMerchant = User.GetByID(theTask.userid);
            if (theMerchant == null) return new Result(false, "商家信息无效(" + theTask.userid + ")");

            //检查用户余额是否足够
            if (theMerchant.Money - 1000 < 20)
            {

                // The check passes only when Money is at least 1020. For example, Money 1019 gives
                // 19, which is below 20, so the task is refused.
                return new Result(false, "商家(" + theMerchant.Username + ")的余额不足");

            }

            // The model and the time row are both fetched with the same key, theTask.mark. If
            // either is missing, the method stops.
            TaskModelInfo theModel = TaskModelInfo.GetByID2(theTask.mark);
            TaskTimeInfo theTime = TaskTimeInfo.GetByID2(theTask.mark);
            if (theModel == null || theTime == null) return new Result(false, "分配任务失败：任务缺少相关的附加信息(theTask:" + theTask.id + ")");
            // Status 1 on the user is refused with code -20. Code -21 below marks unfinished
            // tasks, so callers can tell the two cases apart.
            if (theUser.Status == 1) return new Result(false, "刷卡手已冻结，不可以接任务", null, -20);
            // qrnumber counts the slots already taken. Once it reaches number, no slot is left.
            if (theTask.qrnumber >= theTask.number) return new Result(false, "所有任务已接完，没有可分配的任务(taskID:" + theTask.id + ")");

            //检查这个用户一段时间内是否接过相同商家的任务
            if (theUser.CheckUserFromMoreTasks2(theTask.shopid) == false) return new Result(false, "检查该刷手在30天或50天内不可重复接到同一商家或同一产品的任务");

            //检查用户是否有超过指定时间还未交单(取消,审核不通过，过期都算成退款成功)
            if (GetOverTimeNotEndByUser(theUser.id) > 0) return new Result(false, "检查该刷手有未完成的任务,不可以再接新任务", null, -21);


            //如果有设置时间片(间隔时间+接单数量)
            if (theTask.gettime > 0 && theTask.number > 1 && theTask.qrnumber > 0)
            {
                // The time window is split into number equal slices, and the next taker must wait
                // until qrnumber slices have passed. Example: 10:00 to 12:00 with number 4 gives
                // 30 minutes per slice. With qrnumber 2, segmentRanger is 11:00, so a request at
                // 10:45 is refused. The first taker (qrnumber 0) is never held back.
                double segmentTotalMinu = (theTime.end - theTime.start).TotalMinutes / theTask.number;//时间段任务的所有分钟		
                DateTime segmentRanger = theTime.start.AddMinutes(segmentTotalMinu * theTask.qrnumber); //接单的时间范围分段
                if (segmentRanger > DateTime.Now)
                {
                    return new Result(false, "该任务不在指定的时间片范围内(" + segmentRanger.ToString("yyyy-MM-dd HH:mm") + ")");
                }
            }


            // New rows start with status 0, and the statement fixes flag at 0. The commission
            // argument, not theModel.commission, is stored on the row.
            IDataParameter[] parms = new IDataParameter[] {
                AccessDB_MySql.AddInParam("?in_tasksn",  MySqlDbType.VarChar, 11, tasksn ),
                AccessDB_MySql.AddInParam("?in_userid",  MySqlDbType.Int32, 11, theUser.id ),
                AccessDB_MySql.AddInParam("?in_shopid",  MySqlDbType.Int32, 11, theTask.shopid ),
                AccessDB_MySql.AddInParam("?in_taskid",  MySqlDbType.Int32, 11, theTask.id ),
                AccessDB_MySql.AddInParam("?in_status",  MySqlDbType.Int32, 11, 0 ),
                AccessDB_MySql.AddInParam("?in_buyerid",  MySqlDbType.Int32, 11, buyerInfo.id ),
                AccessDB_MySql.AddInParam("?n_tasktimeid", MySqlDbType.Int32, 11, theTime.id ),
                AccessDB_MySql.AddInParam("?in_taskmodelid",  MySqlDbType.Int32, 11, theModel.id ),
                AccessDB_MySql.AddInParam("?in_proid",  MySqlDbType.Int32, 11, theTask.proid ),
                 AccessDB_MySql.AddInParam("?orderprice",  MySqlDbType.VarChar, 8, theModel.price ),
                AccessDB_MySql.AddInParam("?commission",  MySqlDbType.VarChar, 8, commission.ToString() ),
                 AccessDB_MySql.AddInParam("?merchantid",  MySqlDbType.Int32, 11, theTask.userid )
            };
            int entityID = 0;
            // With the true flag, r.Data carries the auto-increment id of the inserted row. When
            // the insert fails, entityID stays 0 and the check below returns the failure.
            var r = AccessDB_MySql.Execute_More(SQL_Insert, parms, true);
            if (r.IsOK) { entityID = Convert.ToInt32(r.Data); }//返回自增ID
            // Reloading gives the stored values, including the database-set timestamps, which are
            // then returned to the caller.
            UserTask retInfo = UserTask.GetByID(entityID);//这也是当前插入的实体
            if (entityID == 0 || retInfo == null)
            {
                return new Result(false, "新增记录失败");
            }

            // The ids come from the reloaded row, so the counters raised are those of the rows the
            // new record actually points to.
            parms = new IDataParameter[] {
                AccessDB_MySql.AddInParam("?taskid",  MySqlDbType.Int32, 11, retInfo.taskid ),
                AccessDB_MySql.AddInParam("?modelid",  MySqlDbType.Int32, 11, retInfo.taskmodelid),
                AccessDB_MySql.AddInParam("?timeid",  MySqlDbType.Int32, 11, retInfo.tasktimeid )
            };
            // Counters are raised only after the row exists. If this batch fails, the row stays
            // and no cash entries are written.
            Result result = AccessDB_MySql.Execute_More(SQL_AddTaskNumber, parms, false);

            //扣余额     
            if (result.IsOK)
            {
                // The merchant is charged the model's commission as a negative amount. The
                // platform is credited the same positive amount only if the merchant entry
                // succeeded.
                result = CashLog.Insert(theMerchant, retInfo, "任务佣金",theModel.commission*-1, "扣除商家的刷手任务佣金费用");
                //平台佣金添加
                if (result.IsOK) result = CashLog.Insert_SYS(retInfo, "平台佣金", theModel.commission, "收取刷手接任务佣金");


            }
            // Any failure here is returned as is. The inserted row and the raised counters remain
            // in place.
            if (!result.IsOK) return result;

            // A successful Result carries the reloaded UserTask as its data.
            return new Result(true, string.Empty, retInfo);
        }

        private static readonly string SQL_Delete = "DELETE FROM zxjy_usertask WHERE id=?userTaskid ; ";
        /// <summary>
        /// Mirror of SQL_AddTaskNumber: it lowers the same three counters by one each.
        /// </summary>
        private static readonly string SQL_Reduce_TaskNumber = @"
UPDATE zxjy_task SET qrnumber= qrnumber-1 WHERE id=?taskid ;
UPDATE zxjy_taskmodel SET takenumber= takenumber-1 WHERE id=?modelid ;
UPDATE zxjy_tasktime SET takenumber= takenumber-1 WHERE id=?timeid ; ";

        /// <summary>
        /// Only rows with status 0 or lower and no ordersn can be removed. Anything else is refused
        /// before any database access.
        /// </summary>
        public static Result Delete(UserTask theUserTask)
        {
            if (theUserTask.status > 0 || !string.IsNullOrEmpty(theUserTask.ordersn))
                return new Result(false, "任务已开始，不能消除任务");

            // The model supplies the refund amount. It is looked up before the delete, so a
            // missing model leaves the row untouched.
            TaskModelInfo theTaskModel = TaskModelInfo.GetByID(theUserTask.taskmodelid);
            if (theTaskModel == null) return new Result(false, "缺少商家任务相关信息");

            // Locks the shared AccessDB_MySql.ME instance, which keeps Delete calls in this
            // process from interleaving with each other or with other code that locks the same
            // object. Insert takes no such lock.
            lock (AccessDB_MySql.ME)
            {
                IDataParameter[] parms = new IDataParameter[] {
                AccessDB_MySql.AddInParam("?userTaskid",  MySqlDbType.Int32, 11, theUserTask.id ) ,
            };
                Result ss;
                Result r = Result.OK;
                ss = AccessDB_MySql.ME.Execute(SQL_Delete, parms, false);
                if (ss.IsOK)
                {
                    //返还佣金
                    User merchantInfo = User.GetByID(theUserTask.merchantid);
                    // If the merchant no longer exists, no refund is posted and r stays OK, so the
                    // delete still reports success.
                    if (merchantInfo != null)
                    {
                        // Reverses the two Insert entries: the merchant gets the model commission
                        // back, and the platform entry is posted as a negative amount, but only if
                        // the merchant refund succeeded.
                        r = CashLog.Insert(merchantInfo, theUserTask, "返还佣金", theTaskModel.commission, "刷手放弃任务返还佣金-SYS");
                        //平台佣金添加
                        if (r.IsOK) r = CashLog.Insert_SYS(theUserTask, "平台佣金", theTaskModel.commission * -1, "返还刷手放弃任务佣金");
                    }

                    // The task is read again here to get its current qrnumber, not the value from
                    // when the row was created.
                    TaskInfo taskInfo = TaskInfo.GetByID(theUserTask.taskid);

                    // The counters are only decremented while the task's qrnumber is above zero,
                    // so they are not driven negative from here; the delete and refund stand.
                    if (taskInfo == null || taskInfo.qrnumber <= 0) return r.IsOK ? ss : r;

                    parms = new IDataParameter[] {
                        AccessDB_MySql.AddInParam("?taskid",  MySqlDbType.Int32, 11, theUserTask.taskid),
                        AccessDB_MySql.AddInParam("?modelid",  MySqlDbType.Int32, 11, theUserTask.taskmodelid),
                        AccessDB_MySql.AddInParam("?timeid",  MySqlDbType.Int32, 11, theUserTask.tasktimeid )
                    };
                    // ss now holds the counter result. The decrements run even when the refund in
                    // r failed.
                    ss = AccessDB_MySql.Execute_More(SQL_Reduce_TaskNumber, parms, false);
                }
                // A failed refund write is returned before the delete's result.
                return r.IsOK ? ss : r;
            }//lock
        }

        #endregion 数据库添加删除操作
    }
}

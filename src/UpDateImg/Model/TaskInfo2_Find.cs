using System;
using System.Collections.Generic;
using System.Data;
using Tools;

namespace UpdateImg.Model
{
    /// <summary>
    /// A task that can still be handed out, with its shop's name, for the WebSocket dispatch.
    /// </summary>
    public class TaskInfo2_Find : TaskInfo
    {
        protected TaskInfo2_Find()
        {
        }

        private string _ShopNameShort;
        /// <summary>店铺名称</summary>
        public string ShopNameShort { get { return _ShopNameShort; } set { _ShopNameShort = value; } }

        private string _remark;
        /// <summary>任务备注</summary>
        public string remark { get { return _remark; } set { _remark = value; } }

        static new internal TaskInfo2_Find PrepareModel(IDataReader dr)
        {
            TaskInfo2_Find p = new TaskInfo2_Find();
            PrepareModel(dr, p);
            p.ShopNameShort = DbValue.GetString(dr["ShopNameShort"]);
            p.remark = DbValue.GetString(dr["remark"]);
            return p;
        }

        /// <summary>
        /// Tasks with slots left (qrnumber below number), with a model and a time window that is
        /// open now; oldest first.
        /// </summary>
        private static readonly string SQL_GetUserulTaskList = @"
SELECT A.* , B.shopname AS ShopNameShort FROM zxjy_task A LEFT JOIN zxjy_shop B ON B.sid=A.shopid
WHERE A.qrnumber < A.number
AND EXISTS ( SELECT 1 FROM zxjy_taskmodel M WHERE M.mark=A.mark )
AND EXISTS ( SELECT 1 FROM zxjy_tasktime T WHERE T.mark=A.mark AND T.start <= NOW() AND T.`end` >= NOW() )
ORDER BY A.id ; ";

        /// <summary>
        /// 获取可分配的任务
        /// </summary>
        public static IList<TaskInfo> GetUserulTaskList()
        {
            var list = new List<TaskInfo>();
            AccessDB_MySql.ME.SelectReader(SQL_GetUserulTaskList, null, delegate (IDataReader reader)
            {
                while (reader.Read())
                {
                    list.Add(PrepareModel(reader));
                }
            });
            return list;
        }

        /// <summary>
        /// 分配任务给刷手. A task whose model price is above taskPrice is refused with RType 0, so
        /// the buyer's turn goes on; an unknown or non-buyer user is refused with -1, as
        /// ActionClass.AddUserTask does. The task number is the task id and the slot taken
        /// (qrnumber + 1), and the buyer's commission is the model's commission.
        /// </summary>
        public static Result AddUserTask(int userID, TaskInfo2_Find task, double taskPrice)
        {
            var theUser = User.GetByID(userID);
            if (theUser == null || theUser.Opend != 0)
                return new Result(false, "操作终止：刷手无效或用户不是一个刷手身份", null, -1);

            var theModel = TaskModelInfo.GetByID2(task.mark);
            if (theModel == null) return new Result(false, "分配任务失败：任务缺少相关的附加信息(theTask:" + task.id + ")");

            double price = 0;
            double.TryParse(theModel.price, out price);
            if (price > taskPrice) return new Result(false, "任务价格(" + theModel.price + ")高于刷手可接的价格(" + taskPrice + ")");

            string tasksn = task.id + "-" + (task.qrnumber + 1);
            return UserTask.Insert(theUser, task, tasksn, theModel.commission);
        }
    }
}

/*
 * Serves HTTP requests for worker commissions, recharges, withdrawals, task grabs and evaluation
 * tasks. Each public static handler reads its inputs from an HttpListenerContext, either from the
 * query string or from the map returned by Program.ConvertMap. It validates them and hands the
 * database work to model classes such as UserTask, User, CashLog, OutCashInfo and
 * TaskEvaluateInfo, then returns their Result. Handlers marked MethodImplOptions.Synchronized lock
 * on the ActionClass type, so those handlers never run at the same time as one another. Payout
 * methods pair each balance update with CashLog and ScoreLog rows, and those rows later decide
 * whether a payment may be repeated or reversed.
 */
using System;
using System.Collections;
using System.Text;
using System.Runtime.CompilerServices;
using System.Net;
using Tools;
using UpdateImg.Model;

namespace UpdateImg
{
    public class ActionClass
    {
        /// <summary>
        /// Rejects a missing, non-numeric or non-positive UserTaskID before any database access, so
        /// "abc" and "0" both fail here. This method is not synchronized itself; the type-wide lock
        /// is taken only when SendMoney_Core runs.
        /// </summary>
        public static Result SendMoney(HttpListenerContext context)
        {
            //校验参数
            int userTaskID=0;
            if (!int.TryParse(context.Request.QueryString["UserTaskID"], out userTaskID) || userTaskID <= 0)
                return new Result(false, "缺少请求参数可参数类型不正确(UserTaskID)");

            return SendMoney_Core(userTaskID);
        }
       /// <summary>
       /// 支付刷手佣金应用逻辑
       /// </summary>
        /// <param name="userTaskID"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)] //线程锁
        internal static Result SendMoney_Core(int userTaskID)
        {
            // rlt is reassigned at every later step, so the Result returned is that of the last
            // call assigned to it, not a summary of all steps.
            Result rlt = Result.NONE;
              //1、根据任务单获取刷手信息
            var ut = UserTask.GetByID(userTaskID);
            if (ut == null) return new Result(false, "无效的任务单ID");

            //2、验证刷手信息是否有效(启用状态)
            var user = User.GetByID(ut.userid);
            // A null user or Status 1 stops the payout. The next check blocks a second payout
            // whenever a "任务佣金" CashLog row already exists for this user and task, and that row is
            // written below.
            if (user == null || user.Status==1)
                return new Result(false, "无效的刷手或用户被停用");
            //2.1、已支付过佣金的任务单不可重复结算
            if (CashLog.GetByID(user, ut, "任务佣金") != null)
                return new Result(false, "任务佣金已支付，不可重复结算");

            //3、操作刷手资金、积分
            rlt = user.Update_Money_Score(user.Money+ut.commission,user.Score + 10); //获取10个积分
            // Example: Money 50, commission 8, Score 100 becomes 58 and 110. When this update
            // fails, the method returns before any log row is written, so no log exists without
            // the balance change.
            if(!rlt.IsOK)
                return new Result(false, "刷手的余额及积分无法更新");
            //3.1、同步资金积分日志
            rlt = CashLog.Insert(user, ut,"任务佣金", ut.commission,"完成任务获取");
            //3.2、记录平台支出资金
            rlt = CashLog.Insert_SYS(ut, "平台佣金", ut.commission * -1, "支付刷手任务佣金");
            //3.3、积分同步日志
            rlt = ScoreLog.Insert(user,10,"完成任务获得积分"); //获取10个积分

            //4、推广人员佣金
            var pUser = User.GetByID(user.IdNumber);
            // The promoter is loaded using user.IdNumber as a user ID. SystemInfo row 83 holds the
            // promoter's rebate as text.
            var Promoter_tg = SystemInfo.GetByID(83); //刷手推广佣金
            // All four conditions must hold: a promoter exists, both flags equal 1, and the config
            // row exists.
            if (pUser!=null && pUser .iscommission==1 && pUser .ispromoter ==1 && Promoter_tg !=null)
            {
                double fxc = 0;
                // A value that won't parse leaves fxc at 0, so the fxc>0 check skips the payout.
                // Example: "2.5" credits the promoter 2.5 and logs -2.5 against the platform.
                double.TryParse(Promoter_tg.value, out fxc);
                if(fxc>0)
                {
                    // None of these three Results is checked. Each one overwrites rlt, so only the
                    // platform log insert's Result can reach the caller from this branch.
                    rlt = pUser.Update_Money_Score(pUser.Money + fxc, pUser.Score);
                    rlt = Model.CashLog.Insert(pUser, ut, "任务推广佣金", fxc, "推广人员完成任务返现");
                    rlt = Model.CashLog.Insert_SYS(ut, "平台佣金", fxc * -1, "支付刷手推广佣金");
                }
            }

            //5、商家的推广佣金
            var seller = User.GetByID(ut.merchantid);
            // The merchant is found through ut.merchantid, and the merchant's promoter through
            // seller.parentid.
            if (seller != null)
            {
                var sellerp = User.GetByID(seller.parentid);
                var Promoter_ij = SystemInfo.GetByID(82); //商家推广佣金
                double sellfxc = 0;
                double.TryParse(Promoter_ij.value, out sellfxc);
                // The rebate comes from SystemInfo row 82 and is paid only when it parses above
                // zero and the parent has both flags equal to 1.
                if (sellerp != null && sellfxc > 0 && sellerp.iscommission == 1 && sellerp.ispromoter ==1)
                {
                    rlt = sellerp.Update_Money_Score(sellerp.Money + sellfxc, sellerp.Score);
                    rlt = Model.CashLog.Insert(sellerp, ut, "任务推广佣金", sellfxc, "推广商家完成发布任务获得");
                    rlt = Model.CashLog.Insert_SYS(ut, "平台佣金", sellfxc * -1, "支付商家推广佣金");
                }
            }

            //记录下单利润信息
            TransferCashInfo.Insert(ut);
            //更新任务单结算状态
            ut.Update_OrderPice();

            // The TransferCashInfo.Insert and Update_OrderPice calls above don't touch rlt. The
            // value returned is therefore the Result of the last platform log insert that ran, or
            // of ScoreLog.Insert when neither promoter branch ran.
            return rlt;
        }

        /// <summary>
        /// Reverses SendMoney_Core inline under the type-wide lock, repeating the same validation
        /// steps.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)] //线程锁
        public static Result Un_SendMoney(HttpListenerContext context)
        {
            //校验参数
            int userTaskID = 0;
            if (!int.TryParse(context.Request.QueryString["UserTaskID"], out userTaskID) || userTaskID <= 0)
                return new Result(false, "缺少请求参数可参数类型不正确(UserTaskID)");

            Result rlt = Result.NONE;
            //1、根据任务单获取刷手信息
            var ut = UserTask.GetByID(userTaskID);
            if (ut == null) return new Result(false, "无效的任务单ID");

            //2、验证刷手信息是否有效(启用状态)
            var user = User.GetByID(ut.userid);
            // Unlike the payout, Status isn't checked here, so a disabled worker's commission can
            // still be reversed. The next check requires an existing "任务佣金" row and no "取消任务佣金"
            // row, so a second cancel fails once the cancel log exists.
            if (user == null) return new Result(false, "无效的刷手ID");
            //2.1、只有已支付且未取消的佣金可以取消
            if (CashLog.GetByID(user, ut, "任务佣金") == null || CashLog.GetByID(user, ut, "取消任务佣金") != null)
                return new Result(false, "任务佣金未支付或已取消");

            //3、操作刷手资金、积分
            rlt = user.Update_Money_Score(user.Money - ut.commission, user.Score - 10); //扣回10个积分
            // Example: Money 58, commission 8, Score 110 becomes 50 and 100. A failure returns
            // before any log row is written.
            if (!rlt.IsOK) return new Result(false, "刷手的余额及积分无法更新");
            //3.1、同步资金积分日志
            rlt = CashLog.Insert(user, ut, "取消任务佣金", ut.commission*-1, "取消完成任务获取");
            //3.2、冲回平台支出资金
            rlt = CashLog.Insert_SYS(ut, "平台佣金", ut.commission, "取消支付刷手任务佣金");
            //3.3、积分同步日志
            rlt = ScoreLog.Insert(user, -10, "取消完成任务获得积分"); //扣回10个积分

            //4、推广人员佣金
            var pUser = User.GetByID(user.IdNumber);
            // The reversal uses the current value of config row 83, not the amount logged at
            // payment time. If the setting changed in between, a different amount is taken back.
            var Promoter_tg = SystemInfo.GetByID(83); //刷手推广佣金
            if (pUser != null && pUser.iscommission == 1 && pUser.ispromoter == 1 && Promoter_tg != null)
            {
                double fxc = 0;
                double.TryParse(Promoter_tg.value, out fxc);
                if (fxc > 0)
                {
                    // Negating fxc makes the same Money + fxc expression a deduction. Example: 2.5
                    // takes 2.5 from the promoter and logs +2.5 back to the platform.
                    fxc = fxc * -1;
                    rlt = pUser.Update_Money_Score(pUser.Money + fxc, pUser.Score);
                    rlt = Model.CashLog.Insert(pUser, ut, "取消任务推广佣金", fxc, "取消推广人员完成任务返现");
                    rlt = Model.CashLog.Insert_SYS(ut, "平台佣金", fxc * -1, "取消支付刷手推广佣金");
                }
            }

            //5、商家的推广佣金
            var seller = User.GetByID( ut.merchantid);
            if(seller!=null)
            {
                var sellerp = User.GetByID(seller.parentid);
                var Promoter_ij = SystemInfo.GetByID(82); //商家推广佣金
                double sellfxc = 0;
                double.TryParse(Promoter_ij.value, out sellfxc);
                if (sellerp != null && sellfxc > 0  && sellerp.iscommission == 1 && sellerp.ispromoter == 1)
                {
                    // Mirrors the promoter reversal: a row 82 value of 3 takes 3 from the
                    // merchant's parent and logs +3 to the platform.
                    sellfxc = sellfxc * -1;
                    rlt = sellerp.Update_Money_Score(sellerp.Money + sellfxc, sellerp.Score);
                    rlt = Model.CashLog.Insert(sellerp, ut, "取消任务推广佣金", sellfxc, "取消推广商家完成发布任务获得");
                    rlt = Model.CashLog.Insert_SYS(ut, "平台佣金", sellfxc * -1, "取消支付商家推广佣金");
                }
            }
           
            return rlt;

        }


        /// <summary>
        /// 给刷手或商家充值
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)] //线程锁
        public static Result User_Recharge(HttpListenerContext context)
        {
            // ContainsKey only proves that a key is present. Values can still be null, which is
            // why each read below uses ?? before ToString.
            var requestDatas = Program.ConvertMap(context);
            if (requestDatas == null || requestDatas.Count == 0) return new Result(false, "无效的请求数据");

            if (!requestDatas.ContainsKey("UserID") || !requestDatas.ContainsKey("Money") || !requestDatas.ContainsKey("PaySN") || !requestDatas.ContainsKey("PayProvider")
                || !requestDatas.ContainsKey("Remark") || !requestDatas.ContainsKey("optUserID")
                )
            {
                return new Result(false, "缺少的请求参数");
            }

            //验证用户操作
            int uid = -1;
            // int.TryParse writes 0 on failure and overwrites the -1, so a bad UserID is looked up
            // as user 0.
            int.TryParse((requestDatas["UserID"] ?? string.Empty).ToString(), out uid);
            var user = User.GetByID(uid);
            if (user == null) return new Result(false, "用户无效或不存在");

            int optUserID = -1; //操作人
            // An unparseable optUserID becomes 0 and is passed to Recharge unchecked.
            int.TryParse((requestDatas["optUserID"] ?? string.Empty).ToString(), out optUserID);

            //金额必须是一个大于零的数
            double money = 0d;
            // The amount must parse and be above zero, and the next check caps it at 10*1000.
            // Example: 10000 passes, while 10000.01 or -5 fail.
            if (!double.TryParse((requestDatas["Money"]??"0").ToString (), out money)
                || money <= 0d)
            {
                return new Result(false, "充值金额无效:必须是一个大于零的数字");
            }
            if (money > 10 * 1000) { //充值金额过大，防止数据输入失误
                return new Result(false, "充值金额过大，最大金额不能超过10000元");
            }

            //交易号
            string PaySN = (requestDatas["PaySN"] ?? string.Empty).ToString();
            //支付提供商
            string PayProvider =(requestDatas["PayProvider"]??string.Empty).ToString();
            //备注
            string Remark = (requestDatas["Remark"] ?? string.Empty).ToString();
            // PaySN and PayProvider must be non-empty, but Remark may be empty even though its key
            // is required.
            if ( string.IsNullOrEmpty(PaySN) || string.IsNullOrEmpty(PayProvider))
            {
                return new Result(false, "请正确填写交易号(订单号)以支付服务提供商");
            }

            //用户充值
            return user.Recharge(money, PaySN, PayProvider,Remark,optUserID );
        }

        /// <summary>
        /// 取消给刷手或商家充值
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)] //线程锁
        public static Result User_Recharge_Cancel(HttpListenerContext context)
        {
            // Same input checks as User_Recharge, except that PayProvider is not required.
            var requestDatas = Program.ConvertMap(context);
            if (requestDatas == null || requestDatas.Count == 0) return new Result(false, "无效的请求数据");

            if (!requestDatas.ContainsKey("UserID") || !requestDatas.ContainsKey("Money") || !requestDatas.ContainsKey("PaySN") ||
                 !requestDatas.ContainsKey("Remark") || !requestDatas.ContainsKey("optUserID")
                )
            {
                return new Result(false, "缺少的请求参数");
            }

            //验证用户操作
            int uid = -1;
            int.TryParse((requestDatas["UserID"] ?? string.Empty).ToString(), out uid);
            var user = User.GetByID(uid);
            if (user == null) return new Result(false, "用户无效或不存在");

            int optUserID = -1; //操作人
            int.TryParse((requestDatas["optUserID"] ?? string.Empty).ToString(), out optUserID);

            //金额必须是一个小于零的数(负数)
            double money = 0d;
            // A cancellation amount must be negative, e.g. -100. There is no cap on its size.
            if (!double.TryParse((requestDatas["Money"] ?? "0").ToString(), out money)
                || money >= 0d)
            {
                return new Result(false, "充值金额无效:必须是一个小于零的数字(负数)");
            } 

            //交易号
            string PaySN = (requestDatas["PaySN"] ?? string.Empty).ToString();
            //备注
            string Remark = (requestDatas["Remark"] ?? string.Empty).ToString();
            if (string.IsNullOrEmpty(PaySN))
            {
                return new Result(false, "请正确填写交易号(订单号)以支付服务提供商");
            } 
            //交易号是否已存在，用于取消操作
            CashLog cus = CashLog.GetByPaySn(PaySN);
            // The original CashLog is found by PaySN. It must exist and its userid must match the
            // UserID in the request before Cancel_Money runs.
            if (cus == null ) return new Result(false, "需要操作的交易号不存在");
            if (cus.userid != user.id) return new Result(false, "操作用户不匹配");
 
            //取消充值
            return cus.Cancel_Money( money,  Remark, optUserID);
        }

        /// <summary>
        /// Although it sits above the doc comment, this attribute still applies to AddUserTask and
        /// puts it under the type-wide lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)] //线程锁
        /// <summary>
        /// 刷手抢单
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Result AddUserTask(HttpListenerContext context)
        {
            int taskid = 0; int userid = 0;
            if (!int.TryParse(context.Request.QueryString["UserID"], out userid) || userid <= 0)
                return new Result(false, "缺少请求参数可参数类型不正确(UserID->" + context.Request.Url + ")");
            if (!int.TryParse(context.Request.QueryString["TaskID"], out taskid) || taskid <= 0)
                return new Result(false, "缺少请求参数可参数类型不正确(TaskID)");

            //从缓存中检测当前任务是否已被刷完
            var DoneTaskKey ="Done_Task_"+taskid ;
            // This method only reads the "Done_Task_{taskid}" key. When the key is present, the
            // key text itself is returned as the failure message.
            if (Model.MyCach.Get(DoneTaskKey) != null)
            {
                return new Result(false, "Done_Task_"+taskid);
            }

            //检查当前抢单是否有过失败的记录
            var nKey = string.Format("AddUserTask_N_{0}_{1}",taskid ,userid);
            // A failed grab is cached per task and user, e.g. "AddUserTask_N_5_9". For 6 hours,
            // any retry of that pair returns the cached failure without touching the database.
            Result rltx = Model.MyCach.Get(nKey) as Result;
            if (rltx != null && !rltx.IsOK ) {
                 return rltx;
            }


            string TaskSN = context.Request.QueryString["TaskSN"]??string.Empty;
            if(string.IsNullOrWhiteSpace (TaskSN ))
                return new Result(false, "任务编号无效");

            double Commission = 0;
            // The commission comes from the client's query string. It must parse above zero and is
            // passed unchanged to UserTask.Insert.
            if (!double.TryParse(context.Request.QueryString["Commission"], out Commission)
                || Commission <= 0)
                return new Result(false, "缺少请求参数可参数类型不正确(Commission)");

            //验证刷手信息
            var u = User.GetByID(userid);
            // Only users whose Opend equals 0 may grab tasks. This failure carries a -1 code in
            // its Result.
            if (u == null || u.Opend != 0)
                return new Result(false, "操作终止：刷手无效或用户不是一个刷手身份", null, -1);

            var t = TaskInfo.GetByID(taskid);
            if (t == null)
                return new Result(false, "操作终止：商家任务不存在");

            var rlt = Model.UserTask.Insert(u, t, TaskSN, Commission);

            //记入缓存
            if (rlt.IsOK)
            {
                Loger.LogW(string.Format("AddUserTask-OK==>{0}==>{1} ", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), context.Request.Url)); //写入日志
            }
            else //失败结果缓存6小时
            {
                // Only failures are cached; a success is logged and nothing is stored.
                Model.MyCach.Set(nKey, rlt, DateTime.Now.AddHours(6));
            }

            return rlt;
        }

        [MethodImpl(MethodImplOptions.Synchronized)] //线程锁
        /// <summary>
        /// 刷手抢单--取消抢单
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Result ClearUserTask (HttpListenerContext context)
        {
            int userTaskID=0;
            if(!int.TryParse( context.Request.QueryString["UserTaskID"],out userTaskID) || userTaskID<=0 )
                return new Result(false,"缺少请求参数或参数类型不正确(UserTaskID)");

            //使用Cach缓存来快速检测不存在的任务信息，减少数据库的访问负载
            var notExistKey="NotExistx_"+userTaskID;
            // IDs known to be missing are cached for 2 hours. A task created with that ID within
            // the window is still reported as missing until the entry expires.
            if(Model .MyCach .Get(notExistKey)!=null )
            {
                return new Result(false,"操作终止:任务不存在( ClearUserTask->userTaskID:"+userTaskID+")");
            }


            var ut = UserTask.GetByID (userTaskID);
            if (ut == null)
            {
                //缓存不存在的任务
                Model.MyCach.Set(notExistKey , "NotExistx" ,DateTime.Now.AddHours(2));

                return new Result(false, "操作终止:任务不存在( ClearUserTask->userTaskID:" + userTaskID + ")");
            }

            // The outcome of the delete comes straight from UserTask.Delete.
            var rlt = UserTask.Delete(ut);
            return rlt;
         }

        /// <summary>
        /// 处理刷手佣金申请
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Result Pay_Outcash(HttpListenerContext context)
        {
            // Not type-locked. Instead, the insert below is serialized per user through
            // UserLockClass, so withdrawals by different users can run in parallel.
            var requestDatas = Program.ConvertMap(context);
            if (requestDatas == null || requestDatas.Count == 0) return new Result(false, "无效的请求数据");

            if (!requestDatas.ContainsKey("UserID") || !requestDatas.ContainsKey("money") 
                || !requestDatas.ContainsKey("bankaccount")
                )
            {
                return new Result(false, "缺少的请求参数");
            }

            //验证用户操作
            int uid = -1;
            int.TryParse((requestDatas["UserID"] ?? string.Empty).ToString(), out uid);
            var user = User.GetByID(uid);
            if (user == null) return new Result(false, "用户无效或不存在");

            //金额
            double money = 0.00;
            // The amount isn't range-checked here, and a value that won't parse becomes 0.
            double.TryParse(requestDatas["money"].ToString(), out money);

            //银行卡号
            string bankaccount = requestDatas["bankaccount"].ToString();
            //验证银行卡
            var bank = BankListInfo.GetByBankAccount(bankaccount);
            if (bank == null)
            {
                return new Result(false, "银行卡号不存在");
            }
            //验证是否被别人占用
            if (BankListInfo.GetByBankAccount_Count(bankaccount) >1)
            {
                // A count above 1 means the account appears in more than one bank record, and the
                // withdrawal is refused.
                return new Result(false, "银行卡号(" + bankaccount + ")已被占用，请修改银行卡号");
            }
            //调用申请出款方法
            Result rltx = Result.NONE ;
            //刷手加锁
            var userLocker = UserLockClass.GetLockInfo(user.id);
            // Only OutCashInfo.Insert runs inside the per-user lock; the checks above it run
            // outside.
            lock (userLocker)
            {
                rltx = OutCashInfo.Insert(user, money, bank);
            }
            return rltx;
        }

        /// <summary>
        /// 删除刷手申请信息
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)] //线程锁
        public static Result Del_Outcash(HttpListenerContext context)
        {
            //OutCashID
            int outcashID=0 ;
            if (!int.TryParse(context.Request.QueryString["OutCashID"], out outcashID) || outcashID <= 0)
                return new Result(false, "缺少请求参数可参数类型不正确(OutCashID)");

            var item = OutCashInfo.GetByID (outcashID);
            if (item == null) return new Result(false, "操作终止,刷手佣金申请不存在");

            var rlt = OutCashInfo.Delete(item);
            return rlt;
        }

        /// <summary>
        /// 插入商家发布的评价任务
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Result Publish_TaskEvaluateInfo(HttpListenerContext context)
        {
            var requestDatas = Program.ConvertMap(context);
            if (requestDatas == null || requestDatas.Count == 0) return new Result(false, "无效的请求数据");

            if (!requestDatas.ContainsKey("UserTaskID") || !requestDatas.ContainsKey("IsByImg")
                || !requestDatas.ContainsKey("Content") || !requestDatas.ContainsKey("ImgContent")
                )
            {
                return new Result(false, "缺少的请求参数");
            }

            //验证任务单
            int utid = 0;
            if (!int.TryParse(requestDatas["UserTaskID"].ToString(), out utid) || utid <= 0)
                return new Result(false, "缺少请求参数可参数类型不正确(UserTaskID)");

            var ut = UserTask.GetByID(utid);
            if (ut == null) return new Result(false, "操作终止,任务不存在(" + utid + ")");

            // Convert.ToBoolean treats null as false and accepts "true"/"false" in any case. Any
            // other string throws FormatException.
            bool IsByImg = Convert.ToBoolean(requestDatas["IsByImg"]);
            string Content = requestDatas["Content"].ToString();//任务内容
            string ImgContent = (requestDatas["ImgContent"] ?? string.Empty).ToString();//图片地址
            
            var rlt = TaskEvaluateInfo.Insert(ut, IsByImg, Content,ImgContent);
            return rlt;

        }

        /// <summary>
        /// 放弃评价任务
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Result Free_TaskEvaluateInfo(HttpListenerContext context)
        {
            int TaskEvaluateID = 0;
            if (!int.TryParse(context.Request.QueryString["TaskEvaluateID"], out TaskEvaluateID) || TaskEvaluateID <= 0)
                return new Result(false, "缺少请求参数可参数类型不正确(TaskEvaluateID)");

            TaskEvaluateInfo te = TaskEvaluateInfo.GetByID(TaskEvaluateID);
            if (te == null) return new Result(false, "操作终止,评价任务信息不存在");

            // Log rows are written only when the state update to 3 succeeds. The task's
            // iscommission is credited back to the merchant and logged as a negative platform
            // entry.
            var rlt = te.Update_doing(3);
            if (rlt.IsOK)
            {
                //优化1,添加同步日志记录数据
                CashLog.Insert_TaskEvaluate(te, "评价任务佣金", te.iscommission, "刷手放弃评价任务，返还发布评价任务佣金给商家");
                CashLog.Insert_SYS2(te.usertaskid, "平台佣金", te.iscommission * -1, "返回商家已支付的评价任务佣金", te.id, 0);
            }
            return rlt;
        }

        /// <summary>
        /// 完成评价任务
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Result User_TaskEvaluate_OK(HttpListenerContext context)
        {
            int TaskEvaluateID = 0;
            if (!int.TryParse(context.Request.QueryString["TaskEvaluateID"], out TaskEvaluateID) || TaskEvaluateID <= 0)
                return new Result(false, "缺少请求参数可参数类型不正确(TaskEvaluateID)");

            TaskEvaluateInfo te = TaskEvaluateInfo.GetByID(TaskEvaluateID);
            if (te == null) return new Result(false, "操作终止,评价任务信息不存在");

            // Success or failure comes entirely from Update_doing_OK2.
            var rlt = te.Update_doing_OK2();
            return rlt;

        }

        /// <summary>
        /// 更新刷手任务余额
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Result UserTask_Schedual(HttpListenerContext context)
        {
            int UserTaskID = 0;
            if (!int.TryParse(context.Request.QueryString["UserTaskID"], out UserTaskID) || UserTaskID <= 0)
                return new Result(false, "缺少请求参数可参数类型不正确(UserTaskID)");

            //刷手对象
            UserTask UserTask = UserTask.GetByID(UserTaskID);
            if (UserTask == null) return new Result(false, "操作终止:无效的刷手任务");

            double money = 0;
            // Money must be negative, e.g. -20; zero and positive values are rejected.
            if (!double.TryParse(context.Request.QueryString["Money"], out money) || money >=0 )
                return new Result(false, "金额无效:必须是一个小于零的数");

            var rlt = CashLog.Insert_Schedual(UserTask, money);
            return rlt;
        }

        //发送短信
        public static Result Send_ShortMsg(HttpListenerContext context)
        {
            string userMobile = context.Request.QueryString["Mobile"];
            string Msg = context.Request.QueryString["Msg"];
            // The mobile number must be non-empty, the message must not be whitespace, and the
            // number must pass Tools.Regexs.IsMobile.
            if (string.IsNullOrEmpty(userMobile) || string.IsNullOrWhiteSpace(Msg))
                return new Result(false, "无效的手机号或为空的短信内容");

            if (!Tools.Regexs.IsMobile(userMobile)) {
                return new Result(false, "不是一个有效的手机号");
            }

            Result rlt = Result.NONE;
            //跳转短信
            Uri mUrl = new Uri(string.Format("http://{4}/Sms/Send?account={0}&password={1}&content={2}&phones={3}", new object[] { "YOUR_SMS_ACCOUNT", "YOUR_SMS_PASSWORD", Uri.EscapeDataString(Msg), Uri.EscapeDataString(userMobile), System.Configuration.ConfigurationManager.AppSettings["SmsGateway_Host"] }));
            WebRequest wbRequests = WebRequest.CreateDefault(mUrl);
            wbRequests.Method = "GET";
            string strRepResData;
            // Network and HTTP errors from GetResponse surface as exceptions, not as Result.ERR.
            using (var htRep = wbRequests.GetResponse())
            using (var streamRep = new System.IO.StreamReader(htRep.GetResponseStream(), Encoding.UTF8))
                strRepResData = streamRep.ReadToEnd();
            var repResData = Tools.PublicMethod._Jserialize.Deserialize<Hashtable>(strRepResData);
            // A response without a "success" key counts as false and yields Result.ERR.
            if (Convert.ToBoolean(repResData["success"] ?? "false"))
            {
                rlt = Result.OK;
            }
            else
            {
                rlt = Result.ERR;
            }
            return rlt;
        }

    }

    /// <summary>
    /// 接口返回值包装类
    /// </summary>
    public class MsgResult
    {
        /// <summary>
        /// Missing keys become false or empty strings, so no property is left null.
        /// </summary>
        public MsgResult(Hashtable has)
        {
            Success = Convert.ToBoolean(has["success"] ?? "false");
            MsgID=Convert.ToString(has ["msgid"] ?? string.Empty );
            ErrorID=Convert.ToString(has["error"] ?? string.Empty );
            ErrorDesc=Convert.ToString(has["error_desc"] ?? string.Empty );

        }

        public bool Success { get; private set; }

        public string MsgID { get; private set; }

        public string ErrorID { get;private set; }

        public string ErrorDesc { get; private set; }
    }
}

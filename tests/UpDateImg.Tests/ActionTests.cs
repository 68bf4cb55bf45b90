/*
 * Checks the server's HTTP actions end to end. Each test seeds its own members, tasks and ledger
 * rows straight into MariaDB through Db, then calls an action through ServerFixture.Get, giving
 * the action name in the query and, where needed, a JSON body. It then reads back the rows the
 * action should have written. Most checks pair the member's row in zxjy_cashlog with an opposite
 * row under userid -1, then check the member's Money. Values built by Uniq keep one test's rows
 * apart from another's.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web.Script.Serialization;
using Xunit;

namespace UpDateImg.Tests
{
    /// <summary>
    /// The HTTP actions (?ActionTag=Name) against the running server, each on rows it seeds itself.
    /// </summary>
    [Collection("Server")]
    public class ActionTests
    {
        /// <summary>
        /// Shared by every call. Interlocked keeps two calls in the same millisecond apart, even
        /// from tests running at once: at 10:15:30.123 with the counter at 4, Uniq("u") gives
        /// "u1015301235".
        /// </summary>
        static int _Seq;
        /// <summary>A text unique to this run and call, for marks, pay numbers and bank accounts.</summary>
        static string Uniq(string prefix) { return prefix + DateTime.Now.ToString("HHmmssfff") + Interlocked.Increment(ref _Seq); }

        /// <summary>
        /// The query follows ?ActionTag=, so it starts with the action name and further parameters
        /// follow as &amp;Name=value. A body goes as its JSON text, otherwise null is passed. The
        /// answer is read as a JSON object of the Result fields, so the check of a throwing
        /// action's empty answer reads the raw text through ServerFixture.Get instead.
        /// </summary>
        static Dictionary<string, object> Call(string query, object body = null)
        {
            var js = new JavaScriptSerializer();
            string json = ServerFixture.Get("?ActionTag=" + query, body == null ? null : js.Serialize(body));
            return (Dictionary<string, object>)js.DeserializeObject(json);
        }

        /// <summary>
        /// The server's Description is the failure message, so a refused call shows its reason in
        /// the test output.
        /// </summary>
        static void AssertOK(Dictionary<string, object> r) { Assert.True((bool)r["IsOK"], (string)r["Description"]); }

        /// <summary>
        /// Contains matches a substring, so the refusal text only has to appear somewhere in
        /// Description.
        /// </summary>
        static void AssertRefused(Dictionary<string, object> r, string description)
        {
            Assert.False((bool)r["IsOK"]);
            Assert.Contains(description, (string)r["Description"]);
        }

        /// <summary>
        /// A query with no row gives null, read as 0, so an expected 0 also holds when no row
        /// matched; a missing row only shows where a nonzero value is expected.
        /// </summary>
        static decimal Dec(string sql, params object[] v) { return Convert.ToDecimal(Db.Scalar(sql, v) ?? 0m); }
        static long Num(string sql, params object[] v) { return Convert.ToInt64(Db.Scalar(sql, v) ?? 0L); }

        /// <summary>A member; a balance is also written to the ledger, which the server keeps Money in step with.</summary>
        internal static long NewUser(int opend, decimal money = 0)
        {
            // Exec answers the last inserted id, the new member's id; these tests pass opend 1 for
            // merchants and 0 for buyers.
            long id = Db.Exec("INSERT INTO zxjy_user(Username, Opend, Money) VALUES (?p0, ?p1, ?p2)", Uniq("u"), opend, money);
            // A zero balance writes no ledger row. Otherwise remoney and increase both equal the
            // balance, with updatetime 11 as User_Recharge writes it.
            if (money > 0)
                Db.Exec("INSERT INTO zxjy_cashlog(type, remoney, increase, updatetime, userid) VALUES ('后台充值', ?p0, ?p0, 11, ?p1)", money, id);
            return id;
        }

        /// <summary>A buyer with its bind row and bank card.</summary>
        internal static long NewBuyer(decimal money, out string bankAccount)
        {
            long id = NewUser(0, money);
            Db.Exec("INSERT INTO lorbetor_bindbuyer(userid) VALUES (?p0)", id);
            // The account is unique, so a Pay_Outcash test can name this card and find its outcash
            // row by it.
            bankAccount = Uniq("6222");
            Db.Exec("INSERT INTO lorbetor_banklist(userid, truename, bankaccount) VALUES (?p0, 'Buyer', ?p1)", id, bankAccount);
            return id;
        }

        /// <summary>A merchant's task with its model (price 100, commission 5) and a time window open now.</summary>
        internal static long NewTask(long merchant, int qrnumber, out long modelID, out long timeID)
        {
            // The one mark ties the task, its model and its time window together; the
            // ClearUserTask check joins model to task on it. qrnumber seeds the task's qrnumber
            // and both takenumber counters, so one grab from 0 reads 1 in all three.
            string mark = Uniq("M");
            long shop = Db.Exec("INSERT INTO zxjy_shop(userid, shopname) VALUES (?p0, 'Shop')", merchant);
            modelID = Db.Exec("INSERT INTO zxjy_taskmodel(mark, price, auction, commission, takenumber) VALUES (?p0, 100, 2, 5, ?p1)", mark, qrnumber);
            // The window is set by the database clock, an hour either side of now, so it is open
            // while the test runs.
            timeID = Db.Exec("INSERT INTO zxjy_tasktime(mark, start, `end`, takenumber) VALUES (?p0, NOW() - INTERVAL 1 HOUR, NOW() + INTERVAL 1 HOUR, ?p1)", mark, qrnumber);
            return Db.Exec("INSERT INTO zxjy_task(userid, shopid, proid, number, qrnumber, mark) VALUES (?p0, ?p1, 7, 5, ?p2, ?p3)", merchant, shop, qrnumber, mark);
        }

        /// <summary>A task already handed to the buyer (commission 4), as UserTask.Insert leaves it.</summary>
        internal static long NewUserTask(long buyer, long merchant, int status = 0)
        {
            long model, time;
            long task = NewTask(merchant, 1, out model, out time);
            // Counters start at 1, as one grab leaves them, and an order number is set only for a
            // status above 0. Commission 4 is what SendMoney pays the buyer; the model's 5 is what
            // the merchant is charged or refunded.
            return Db.Exec("INSERT INTO zxjy_usertask(tasksn, userid, taskid, status, taskmodelid, tasktimeid, proid, orderprice, commission, merchantid, ordersn) " +
                "VALUES ('SN', ?p0, ?p1, ?p2, ?p3, ?p4, 7, '100', 4, ?p5, ?p6)", buyer, task, status, model, time, merchant, status > 0 ? Uniq("O") : null);
        }

        static long NewEvaluate(long buyer, long merchant, out long userTask)
        {
            // Status 4, the status the evaluation actions are tested on, with an evaluation row of
            // iscommission 2; no charge row is seeded for it.
            userTask = NewUserTask(buyer, merchant, 4);
            return Db.Exec("INSERT INTO zxjy_taskevaluate(usertaskid, sellerid, doid, iscommission, content) VALUES (?p0, ?p1, ?p2, 2, 'good')", userTask, merchant, buyer);
        }

        [Fact]
        public void AddUserTask_HandsTheTaskToTheBuyer()
        {
            string bank;
            long merchant = NewUser(1, 5000), buyer = NewBuyer(0, out bank), model, time;
            long task = NewTask(merchant, 0, out model, out time);

            // Commission=3 is stored on the user task, but the merchant is charged the model's 5:
            // 5000 − 5 = 4995.
            AssertOK(Call("AddUserTask&UserID=" + buyer + "&TaskID=" + task + "&TaskSN=SN" + task + "&Commission=3"));

            // orderprice is matched as the text '100.00', the model price 100 with two decimals.
            long ut = Num("SELECT id FROM zxjy_usertask WHERE userid=?p0 AND taskid=?p1 AND taskmodelid=?p2 AND tasktimeid=?p3 AND merchantid=?p4 AND commission=3 AND orderprice='100.00'", buyer, task, model, time, merchant);
            Assert.True(ut > 0);
            Assert.Equal(1L, Num("SELECT qrnumber FROM zxjy_task WHERE id=?p0", task));
            Assert.Equal(1L, Num("SELECT takenumber FROM zxjy_taskmodel WHERE id=?p0", model));
            Assert.Equal(1L, Num("SELECT takenumber FROM zxjy_tasktime WHERE id=?p0", time));
            Assert.Equal(-5m, Dec("SELECT increase FROM zxjy_cashlog WHERE userid=?p0 AND usertaskid=?p1 AND type='任务佣金'", merchant, ut));
            Assert.Equal(5m, Dec("SELECT increase FROM zxjy_cashlog WHERE userid=-1 AND usertaskid=?p0", ut));
            Assert.Equal(4995m, Dec("SELECT Money FROM zxjy_user WHERE id=?p0", merchant));
        }

        [Fact]
        public void ClearUserTask_RemovesItAndRefundsTheMerchant()
        {
            long merchant = NewUser(1, 100), buyer = NewUser(0);
            // NewUserTask leaves the counters at 1, so the expected 0 shows one decrement.
            long ut = NewUserTask(buyer, merchant);
            long task = Num("SELECT taskid FROM zxjy_usertask WHERE id=?p0", ut);

            AssertOK(Call("ClearUserTask&UserTaskID=" + ut));

            Assert.Equal(0L, Num("SELECT COUNT(1) FROM zxjy_usertask WHERE id=?p0", ut));
            Assert.Equal(0L, Num("SELECT qrnumber FROM zxjy_task WHERE id=?p0", task));
            Assert.Equal(0L, Num("SELECT takenumber FROM zxjy_taskmodel A JOIN zxjy_task B ON A.mark=B.mark WHERE B.id=?p0", task));
            // The refund is the model's 5, not the 4 on the user task, though no charge was
            // seeded: 100 + 5 = 105.
            Assert.Equal(5m, Dec("SELECT increase FROM zxjy_cashlog WHERE userid=?p0 AND usertaskid=?p1 AND type='返还佣金'", merchant, ut));
            Assert.Equal(105m, Dec("SELECT Money FROM zxjy_user WHERE id=?p0", merchant));
        }

        [Fact]
        public void SendMoney_PaysTheBuyer()
        {
            string bank;
            long merchant = NewUser(1), buyer = NewBuyer(10, out bank);
            long ut = NewUserTask(buyer, merchant, 4);

            // The buyer gets the user task's 4 (10 + 4 = 14) and 10 score points. The merchant
            // gets a transfer row of 100, the seeded order price, and the order price then reads
            // "200.00".
            AssertOK(Call("SendMoney&UserTaskID=" + ut));

            Assert.Equal(4m, Dec("SELECT increase FROM zxjy_cashlog WHERE userid=?p0 AND usertaskid=?p1 AND type='任务佣金'", buyer, ut));
            Assert.Equal(-4m, Dec("SELECT increase FROM zxjy_cashlog WHERE userid=-1 AND usertaskid=?p0", ut));
            Assert.Equal(14m, Dec("SELECT Money FROM zxjy_user WHERE id=?p0", buyer));
            Assert.Equal(10L, Num("SELECT Score FROM zxjy_user WHERE id=?p0", buyer));
            Assert.Equal(10L, Num("SELECT score_now FROM zxjy_scorelog WHERE userid=?p0", buyer));
            Assert.Equal(100m, Dec("SELECT money FROM zxjy_transfercash WHERE usertaskid=?p0 AND merchantid=?p1", ut, merchant));
            Assert.Equal("200.00", Db.Scalar("SELECT orderprice FROM zxjy_usertask WHERE id=?p0", ut));

            // A second settlement is refused and leaves Money and Score as they were.
            AssertRefused(Call("SendMoney&UserTaskID=" + ut), "不可重复结算");
            Assert.Equal(14m, Dec("SELECT Money FROM zxjy_user WHERE id=?p0", buyer));
            Assert.Equal(10L, Num("SELECT Score FROM zxjy_user WHERE id=?p0", buyer));
        }

        [Fact]
        public void Un_SendMoney_TakesThePaymentBack()
        {
            string bank;
            long merchant = NewUser(1), buyer = NewBuyer(10, out bank);
            long ut = NewUserTask(buyer, merchant, 4);
            AssertOK(Call("SendMoney&UserTaskID=" + ut));

            // The undo writes −4 for the buyer, so Money is 10 again, and the −4 and +4 rows under
            // userid -1 sum to 0; the newest scorelog row is read through ORDER BY id DESC.
            AssertOK(Call("Un_SendMoney&UserTaskID=" + ut));

            Assert.Equal(-4m, Dec("SELECT increase FROM zxjy_cashlog WHERE userid=?p0 AND usertaskid=?p1 AND increase < 0", buyer, ut));
            Assert.Equal(10m, Dec("SELECT Money FROM zxjy_user WHERE id=?p0", buyer));
            Assert.Equal(0L, Num("SELECT Score FROM zxjy_user WHERE id=?p0", buyer));
            Assert.Equal(0L, Num("SELECT score_now FROM zxjy_scorelog WHERE userid=?p0 ORDER BY id DESC LIMIT 1", buyer));
            Assert.Equal(0m, Dec("SELECT SUM(increase) FROM zxjy_cashlog WHERE userid=-1 AND usertaskid=?p0", ut));

            AssertRefused(Call("Un_SendMoney&UserTaskID=" + ut), "未支付或已取消");
            Assert.Equal(10m, Dec("SELECT Money FROM zxjy_user WHERE id=?p0", buyer));
        }

        [Fact]
        public void User_Recharge_CreditsTheUser()
        {
            long user = NewUser(1, 50);
            string sn = Uniq("PAY");

            AssertOK(Call("User_Recharge", new { UserID = user, Money = 200, PaySN = sn, PayProvider = "bank", Remark = "top-up", optUserID = 9 }));

            Assert.Equal(200m, Dec("SELECT increase FROM zxjy_cashlog WHERE paySN=?p0 AND userid=?p1 AND updatetime=11 AND optUserID=9", sn, user));
            Assert.Equal(250m, Dec("SELECT Money FROM zxjy_user WHERE id=?p0", user));
        }

        [Fact]
        public void User_Recharge_Cancel_WritesTheReversal_ToTheCent()
        {
            long user = NewUser(1, 250);
            string sn = Uniq("PAY");
            // The seeded recharge row carries remoney 349.25; the reversal must end at 349.25 −
            // 99.25 = 250.00, checked to the cent.
            Db.Exec("INSERT INTO zxjy_cashlog(type, remoney, increase, updatetime, userid, paySN, payProvider) VALUES ('后台充值', 349.25, 99.25, 11, ?p0, ?p1, 'bank')", user, sn);

            AssertOK(Call("User_Recharge_Cancel", new { UserID = user, Money = -99.25, PaySN = sn, Remark = "mistake", optUserID = 9 }));

            // The cancel body has no PayProvider, yet the reversal row, found by updatetime -11,
            // carries the seeded row's 'bank'.
            Assert.Equal(-99.25m, Dec("SELECT increase FROM zxjy_cashlog WHERE paySN=?p0 AND updatetime=-11 AND payProvider='bank'", sn));
            Assert.Equal(250.00m, Dec("SELECT Money FROM zxjy_user WHERE id=?p0", user));
        }

        [Fact]
        public void Pay_Outcash_RecordsTheWithdrawal()
        {
            string bank;
            long buyer = NewBuyer(500, out bank);

            AssertOK(Call("Pay_Outcash", new { UserID = buyer, money = 100, bankaccount = bank }));

            // The outcash row starts in the named status, and its ledger row points at it through
            // proid with updatetime 20: 500 − 100 = 400.
            long oc = Num("SELECT id FROM zxjy_outcash WHERE userid=?p0 AND money=100 AND bankaccount=?p1 AND status='待确认'", buyer, bank);
            Assert.Equal(-100m, Dec("SELECT increase FROM zxjy_cashlog WHERE proid=?p0 AND updatetime=20 AND userid=?p1", oc, buyer));
            Assert.Equal(400m, Dec("SELECT Money FROM zxjy_user WHERE id=?p0", buyer));
        }

        [Fact]
        public void Del_Outcash_RemovesItAndGivesTheMoneyBack()
        {
            long buyer = NewUser(0, 500);
            // The seeded pair is a withdrawal of 60 already taken: remoney 440 is 500 − 60, though
            // Money stays 500.
            long oc = Db.Exec("INSERT INTO zxjy_outcash(money, bankaccount, addtime, status, userid) VALUES (60, 'x', UNIX_TIMESTAMP(), '待确认', ?p0)", buyer);
            Db.Exec("INSERT INTO zxjy_cashlog(type, remoney, increase, updatetime, userid, proid) VALUES ('提现', 440, -60, 20, ?p0, ?p1)", buyer, oc);

            AssertOK(Call("Del_Outcash&OutCashID=" + oc));

            Assert.Equal(0L, Num("SELECT COUNT(1) FROM zxjy_outcash WHERE id=?p0", oc));
            // A +60 row under the same proid brings the balance to 440 + 60 = 500.
            Assert.Equal(60m, Dec("SELECT increase FROM zxjy_cashlog WHERE proid=?p0 AND updatetime=20 AND increase > 0", oc));
            Assert.Equal(500m, Dec("SELECT Money FROM zxjy_user WHERE id=?p0", buyer));
        }

        [Fact]
        public void Publish_TaskEvaluateInfo_ChargesTheMerchant()
        {
            long merchant = NewUser(1, 100), buyer = NewUser(0);
            long ut = NewUserTask(buyer, merchant, 4);
            // An action that throws still gets its (empty) answer.
            Assert.Equal("", ServerFixture.Get("?ActionTag=Publish_TaskEvaluateInfo", "{\"UserTaskID\":" + ut + ",\"IsByImg\":\"yes\",\"Content\":\"c\",\"ImgContent\":\"\"}"));

            // IsByImg is a boolean here, where the call above sent the text "yes"; the row must
            // show isbyimg 1 and doing 0.
            AssertOK(Call("Publish_TaskEvaluateInfo", new { UserTaskID = ut, IsByImg = true, Content = "nice", ImgContent = "a.jpg" }));

            long te = Num("SELECT id FROM zxjy_taskevaluate WHERE usertaskid=?p0 AND sellerid=?p1 AND doid=?p2 AND iscommission=2 AND isbyimg=1 AND content='nice' AND imgcontent='a.jpg' AND doing=0", ut, merchant, buyer);
            Assert.True(te > 0);
            // The merchant is charged 2, and the +2 under userid -1 carries the evaluation id in
            // proid: 100 − 2 = 98.
            Assert.Equal(-2m, Dec("SELECT increase FROM zxjy_cashlog WHERE userid=?p0 AND usertaskid=?p1 AND type='评价任务佣金'", merchant, ut));
            Assert.Equal(2m, Dec("SELECT increase FROM zxjy_cashlog WHERE userid=-1 AND usertaskid=?p0 AND proid=?p1", ut, te));
            Assert.Equal(98m, Dec("SELECT Money FROM zxjy_user WHERE id=?p0", merchant));
        }

        [Fact]
        public void Free_TaskEvaluateInfo_RefundsTheMerchant()
        {
            long merchant = NewUser(1, 100), buyer = NewUser(0), ut;
            long te = NewEvaluate(buyer, merchant, out ut);

            AssertOK(Call("Free_TaskEvaluateInfo&TaskEvaluateID=" + te));

            // Freeing sets doing to 3 and refunds 2 with updatetime 30, though no charge was
            // seeded: 100 + 2 = 102.
            Assert.Equal(3L, Num("SELECT doing FROM zxjy_taskevaluate WHERE id=?p0", te));
            Assert.Equal(2m, Dec("SELECT increase FROM zxjy_cashlog WHERE userid=?p0 AND proid=?p1 AND updatetime=30", merchant, te));
            Assert.Equal(-2m, Dec("SELECT increase FROM zxjy_cashlog WHERE userid=-1 AND usertaskid=?p0 AND proid=?p1", ut, te));
            Assert.Equal(102m, Dec("SELECT Money FROM zxjy_user WHERE id=?p0", merchant));
        }

        [Fact]
        public void User_TaskEvaluate_OK_PaysTheBuyer()
        {
            long merchant = NewUser(1), buyer = NewUser(0, 10), ut;
            long te = NewEvaluate(buyer, merchant, out ut);

            AssertOK(Call("User_TaskEvaluate_OK&TaskEvaluateID=" + te));

            // Approval sets doing to 2, moves the user task from status 4 to 5 and pays the buyer
            // 10 + 2 = 12.
            Assert.Equal(2L, Num("SELECT doing FROM zxjy_taskevaluate WHERE id=?p0", te));
            Assert.Equal(5L, Num("SELECT status FROM zxjy_usertask WHERE id=?p0", ut));
            Assert.Equal(2m, Dec("SELECT increase FROM zxjy_cashlog WHERE userid=?p0 AND proid=?p1 AND updatetime=30", buyer, te));
            Assert.Equal(-2m, Dec("SELECT increase FROM zxjy_cashlog WHERE userid=-1 AND usertaskid=?p0 AND proid=?p1", ut, te));
            Assert.Equal(12m, Dec("SELECT Money FROM zxjy_user WHERE id=?p0", buyer));
        }

        [Fact]
        public void UserTask_Schedual_FinesTheBuyer()
        {
            long merchant = NewUser(1), buyer = NewUser(0, 10);
            long ut = NewUserTask(buyer, merchant, 4);

            // Money keeps its sign, so −3 is a fine with updatetime 40: 10 − 3 = 7.
            AssertOK(Call("UserTask_Schedual&UserTaskID=" + ut + "&Money=-3"));

            Assert.Equal(-3m, Dec("SELECT increase FROM zxjy_cashlog WHERE userid=?p0 AND usertaskid=?p1 AND updatetime=40 AND type='工单处罚'", buyer, ut));
            Assert.Equal(7m, Dec("SELECT Money FROM zxjy_user WHERE id=?p0", buyer));
        }

        [Fact]
        public void Refusals_MissingIds()
        {
            long buyer = NewUser(0);
            // No seeded row has id 999999999. Each action refuses with its own text; the two
            // evaluation actions share one.
            AssertRefused(Call("AddUserTask&UserID=" + buyer + "&TaskID=999999999&TaskSN=SN&Commission=3"), "商家任务不存在");
            AssertRefused(Call("ClearUserTask&UserTaskID=999999999"), "任务不存在");
            AssertRefused(Call("SendMoney&UserTaskID=999999999"), "无效的任务单ID");
            AssertRefused(Call("Del_Outcash&OutCashID=999999999"), "刷手佣金申请不存在");
            AssertRefused(Call("Publish_TaskEvaluateInfo", new { UserTaskID = 999999999, IsByImg = false, Content = "c", ImgContent = "" }), "任务不存在");
            AssertRefused(Call("Free_TaskEvaluateInfo&TaskEvaluateID=999999999"), "评价任务信息不存在");
            AssertRefused(Call("User_TaskEvaluate_OK&TaskEvaluateID=999999999"), "评价任务信息不存在");
            AssertRefused(Call("UserTask_Schedual&UserTaskID=999999999&Money=-1"), "无效的刷手任务");
        }

        [Fact]
        public void Refusals_RechargeOver10000_SecondGrab_SecondWithdrawalOfTheDay()
        {
            long user = NewUser(1, 50);
            AssertRefused(Call("User_Recharge", new { UserID = user, Money = 10001, PaySN = Uniq("PAY"), PayProvider = "bank", Remark = "", optUserID = 9 }), "最大金额不能超过10000元");
            Assert.Equal(50m, Dec("SELECT Money FROM zxjy_user WHERE id=?p0", user));

            string bank;
            long merchant = NewUser(1, 5000), buyer = NewBuyer(500, out bank), model, time;
            long task = NewTask(merchant, 0, out model, out time);
            // The same query twice: the second grab from the same merchant is refused, and the
            // counter stays at 1.
            string grab = "AddUserTask&UserID=" + buyer + "&TaskID=" + task + "&TaskSN=SN&Commission=3";
            AssertOK(Call(grab));
            AssertRefused(Call(grab), "不可重复接到同一商家");
            Assert.Equal(1L, Num("SELECT qrnumber FROM zxjy_task WHERE id=?p0", task));

            // A new buyer, so this is its first withdrawal of the day; the second is refused, and
            // only one outcash row exists.
            AssertOK(Call("Pay_Outcash", new { UserID = buyer, money = 100, bankaccount = bank }));
            AssertRefused(Call("Pay_Outcash", new { UserID = buyer, money = 100, bankaccount = bank }), "一天内只能提现一次");
            Assert.Equal(1L, Num("SELECT COUNT(1) FROM zxjy_outcash WHERE userid=?p0", buyer));
        }
    }
}

/*
 * Tests the running server through its HTTP API, WebSocket dispatch on /Task and its timer jobs,
 * then checks the results in MySQL through Db, in Redis and in the SMS gateway's log. Users,
 * buyers and tasks are created through ActionTests helpers. One timer job is a private static
 * method that is invoked through reflection, and another is called directly on User.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Web.Script.Serialization;
using StackExchange.Redis;
using UpdateImg.Model;
using WebSocketSharp;
using Xunit;

namespace UpDateImg.Tests
{
    /// <summary>The server as Main starts it: the HTTP listener, the SMS gateway and the timer's jobs.</summary>
    [Collection("Server")]
    public class ServerTests
    {
        [Fact]
        public void GetLineCount_answers_the_queue_count_and_stores_it_in_Redis()
        {
            // The HTTP answer and the LineUpCount key in Redis database 1 must both be "1".
            Assert.Equal("1", ServerFixture.Get("?GetLineCount=1"));
            using (var redis = ConnectionMultiplexer.Connect("127.0.0.1:6379"))
                Assert.Equal("1", (string)redis.GetDatabase(1).StringGet("LineUpCount"));
        }

        [Fact]
        public void Unknown_ActionTag_answers_the_empty_result()
        {
            // An unknown ActionTag gives this exact JSON: IsOK false, an empty Description, a null
            // Data and an RType of 0.
            Assert.Equal("{\"IsOK\":false,\"Description\":\"\",\"Data\":null,\"RType\":0}", ServerFixture.Get("?ActionTag=NoSuchAction"));
        }

        [Fact]
        public void Send_ShortMsg_hands_each_message_to_the_gateway()
        {
            // Three in a row: the runtime allows two open connections to one host.
            for (int i = 1; i <= 3; i++)
            {
                // EscapeDataString percent-encodes the UTF-8 bytes, so the Chinese text reaches
                // the server unchanged; the gateway logs each message as the mobile number, a tab,
                // then the text.
                string answer = ServerFixture.Get("?ActionTag=Send_ShortMsg&Mobile=13800138000&Msg=" + Uri.EscapeDataString("验证码123" + i));
                Assert.Contains("\"IsOK\":true", answer);
                // The whole log is searched, so earlier lines do not disturb the check for message
                // i.
                Assert.Contains("13800138000\t验证码123" + i, File.ReadAllText(ServerFixture.SmsLog));
            }
            // The text goes to the gateway whole, its & and = included.
            Assert.Contains("\"IsOK\":true", ServerFixture.Get("?ActionTag=Send_ShortMsg&Mobile=13800138000&Msg=" + Uri.EscapeDataString("A&phones=1&B=2")));
            // Finding the full text after the tab shows that "&phones=1" was not split off into
            // separate gateway parameters.
            Assert.Contains("13800138000\tA&phones=1&B=2", File.ReadAllText(ServerFixture.SmsLog));
        }

        [Fact]
        public void Send_ShortMsg_refuses_what_is_no_mobile_number()
        {
            // The first call is refused for a five-digit number; the second sends Msg "%20", a
            // single space, and is refused as empty.
            Assert.Contains("不是一个有效的手机号", ServerFixture.Get("?ActionTag=Send_ShortMsg&Mobile=12345&Msg=hi"));
            Assert.Contains("无效的手机号或为空的短信内容", ServerFixture.Get("?ActionTag=Send_ShortMsg&Mobile=13800138000&Msg=%20"));
        }
    
        /// <summary>A buyer's connection to /Task, with the messages it receives and its closing.</summary>
        class Buyer : IDisposable
        {
            /// <summary>
            /// OnMessage fills this from WebSocketSharp's thread, so WaitFor can block until
            /// something arrives.
            /// </summary>
            public readonly BlockingCollection<string> Messages = new BlockingCollection<string>();
            public readonly ManualResetEventSlim Closed = new ManualResetEventSlim();
            readonly WebSocket _Ws;

            public Buyer(string query)
            {
                _Ws = new WebSocket("ws://127.0.0.1:" + ConfigurationManager.AppSettings["WebSocketBox_Port"] + "/Task?" + query);
                _Ws.OnMessage += (s, e) => Messages.Add(e.Data);
                _Ws.OnClose += (s, e) => Closed.Set();
                _Ws.Connect();
            }

            /// <summary>The first message whose Description holds the text, as a dictionary.</summary>
            public Dictionary<string, object> WaitFor(string text)
            {
                string m;
                // Each take waits up to 40 seconds for the next message. Messages that do not
                // match are thrown away, so a later WaitFor or check cannot see them.
                while (Messages.TryTake(out m, TimeSpan.FromSeconds(40)))
                    if (m.Contains(text)) return (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(m);
                throw new TimeoutException("no message with " + text);
            }

            public void Dispose() { ((IDisposable)_Ws).Dispose(); }
        }

        [Fact]
        public void WebSocket_dispatch_gives_an_open_buyer_one_task()
        {
            Db.Exec("UPDATE zxjy_task SET qrnumber=number");
            string bank;
            long merchant = ActionTests.NewUser(1, 5000), buyerID = ActionTests.NewBuyer(0, out bank), model, time;

            // The server must close a connection whose UserID belongs to no buyer, within 10
            // seconds.
            using (var stranger = new Buyer("UserID=999999999"))
                Assert.True(stranger.Closed.Wait(10000));
            using (var first = new Buyer("UserID=" + buyerID))
            {
                first.WaitFor("暂无可分配的任务");
                // The "no task" broadcast goes out at most once every 3 minutes.
                Thread.Sleep(3000);
                // WaitFor has already taken the first "no task" message, so any further one
                // received during these 3 seconds would still be in Messages.
                Assert.DoesNotContain(first.Messages, m => m.Contains("暂无可分配的任务"));
                using (var buyer = new Buyer("UserID=" + buyerID + "&TaskPrice=500"))
                {
                    // A second connection with the same UserID makes the server close the first
                    // one.
                    Assert.True(first.Closed.Wait(10000));

                    // The task is created while the buyer is already waiting, so the match has to
                    // be pushed to the buyer rather than found on connect.
                    long task = ActionTests.NewTask(merchant, 0, out model, out time);
                    var data = (Dictionary<string, object>)buyer.WaitFor("成功匹配任务")["Data"];

                    // JavaScriptSerializer turns small JSON numbers into int, which is why the
                    // task id is cast for the comparison.
                    Assert.Equal((int)task, data["TaskID"]);
                    Assert.Equal("Shop", data["ShopName"]);
                    Assert.Equal(task + "-1", data["UTaskSN"]);
                    Assert.Equal(buyerID, Convert.ToInt64(Db.Scalar("SELECT userid FROM zxjy_usertask WHERE id=?p0 AND taskid=?p1", data["UTaskID"], task)));
                    // The merchant's balance goes from 5000 to 4995, which is 5 taken for the one
                    // dispatched task.
                    Assert.Equal(4995m, Convert.ToDecimal(Db.Scalar("SELECT Money FROM zxjy_user WHERE id=?p0", merchant)));
                    // After a successful match the server also closes the buyer's connection.
                    Assert.True(buyer.Closed.Wait(10000));
                }
            }
        }

        [Fact]
        public void Timer_pays_finished_tasks_that_lack_their_commission()
        {
            string bank;
            long merchant = ActionTests.NewUser(1), buyer = ActionTests.NewBuyer(10, out bank);
            long ut = ActionTests.NewUserTask(buyer, merchant, 4);

            // Program is not public, so it is looked up by name in the assembly that holds
            // WebSocketBox, and its private static job is invoked with no arguments, as the timer
            // would call it.
            typeof(UpdateImg.WebSocketBox).Assembly.GetType("UpdateImg.Program")
                .GetMethod("DoNotPayTask_SendMoney", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

            // The buyer starts at 10, and a finished user task worth 4 pays a commission of 4, so
            // the balance becomes 14.
            Assert.Equal(4m, Convert.ToDecimal(Db.Scalar("SELECT increase FROM zxjy_cashlog WHERE userid=?p0 AND usertaskid=?p1 AND type='任务佣金'", buyer, ut)));
            Assert.Equal(14m, Convert.ToDecimal(Db.Scalar("SELECT Money FROM zxjy_user WHERE id=?p0", buyer)));
        }

        [Fact]
        public void Timer_freezes_a_merchant_with_an_unpaid_transfer_from_before_today()
        {
            long merchant = ActionTests.NewUser(1), paid = ActionTests.NewUser(1);
            string sql = "INSERT INTO zxjy_transfercash(merchantid, transferstatus, addtime, money, ordersn, transferbank, transfername) " +
                "VALUES (?p0, ?p1, UNIX_TIMESTAMP(NOW() - INTERVAL 1 DAY), 100, 'O1', 'Bank', 'Name')";
            // Both transfers are dated one day back; transferstatus 1 marks the merchant who
            // should be frozen, and 2 marks the one who has paid.
            Db.Exec(sql, merchant, 1);
            Db.Exec(sql, paid, 2);

            Assert.True(User.Update_UserStatusToNotPayPrincipal(1).IsOK);

            // After the job runs, only the merchant with the unpaid transfer has Status 1, while
            // the paid one stays at 0.
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT Status FROM zxjy_user WHERE id=?p0", merchant)));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT Status FROM zxjy_user WHERE id=?p0", paid)));
        }
    }
}

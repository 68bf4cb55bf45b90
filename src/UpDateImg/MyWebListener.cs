/*
 * Runs an HttpListener and accepts requests one after another by re-arming the async accept inside
 * each callback, so several MainProcess calls can run at once on pool threads. Each request raises
 * a shared in-flight counter. That counter is mirrored into Redis database 1 through one shared
 * client and reported back on request. The query string picks one branch: a count query, a call by
 * method name into ActionClass that replies with a JSON Result, or a per-user TaskID check against
 * a locked list of user IDs. Nothing is handled until Start has read the prefix from configuration
 * and begun accepting.
 */
using ServiceStack.Redis;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Tools;
using UpdateImg;

namespace UpdateImg
{
    public class MyWebListener
    {
        /// <summary>
        /// 创建HTTP请求监听对象
        /// </summary>
        static readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// User IDs from TaskID requests, guarded by locking the list itself because handlers run
        /// concurrently; a duplicate caller is told the ID's position in it.
        /// </summary>
        internal static readonly List<string> _ListUserID = new List<string>();

        /// <summary>
        /// Number of requests currently inside MainProcess, including the one reading it; changed
        /// only through Interlocked so concurrent handlers don't lose updates.
        /// </summary>
        private static int _LineUpCount = 0; //请求排队计数器

        #region 启动监听

        /// <summary>
        /// 启动监听
        /// </summary>
        public static void Start()
        {
            string listener_url = ConfigurationManager.AppSettings["listener_url"];

            Console.WriteLine("listener_url==>" + listener_url);

            // The configured value must be a valid HttpListener prefix ending with a slash; a
            // missing or malformed value makes Add or Start throw here.
            listener.Prefixes.Add(listener_url);

            listener.Start();

            // Only one accept is pending at a time; MainProcess re-arms it for each following
            // request.
            listener.BeginGetContext(MainProcess, null);
        }

        #endregion

        /// <summary>
        /// A single connection built from the configured host and port, shared by every handler, so
        /// callers lock on it before use.
        /// </summary>
        static readonly RedisClient _RedisClient = new RedisClient(ConfigurationManager.AppSettings["RedisClient_IP"], Convert.ToInt32(ConfigurationManager.AppSettings["RedisClient_Port"]));



        /// <summary>
        /// Pooled client manager allowing up to 50 write and 150 read connections, defaulting to
        /// database 1 like the single client above.
        /// </summary>
        private static readonly PooledRedisClientManager _Prcm = CreateManager(new[] { "127.0.0.1:6379" }, new[] { "127.0.0.1:6379" });

        public static PooledRedisClientManager CreateManager(string[] readWriteHosts, string[] readOnlyHosts)
        {
            var config = new RedisClientManagerConfig()
            {
                MaxWritePoolSize = 50,
                MaxReadPoolSize = 150,
                AutoStart = true,
                DefaultDb = 1
            };
            return new PooledRedisClientManager(readWriteHosts, readOnlyHosts, config);
        }

        internal static IRedisClient RedisClient
        {
            get
            {
                // Switches back to database 1 on each access if anything changed it, so the
                // LineUpCount key is always written to the same database.
                if (_RedisClient.Db != 1)
                    _RedisClient.Db = 1;
                return _RedisClient;
            }
        }
        #region 处理HTTP请求

        private static void MainProcess(IAsyncResult ar)
        {
            var context = listener.EndGetContext(ar);
            // Re-arming before handling lets the next request be accepted while this one is
            // processed, which is what makes handlers concurrent.
            listener.BeginGetContext(MainProcess, null);

            //---响应---
            var response = context.Response;
            response.AddHeader("Server", "My Server V0.0.1");

            //--请求---
            var request = context.Request;
            try
            {
                // Incremented inside try so the decrement in finally always pairs with it.
                Interlocked.Increment(ref _LineUpCount);
                Console.WriteLine("###>{0}=>{1}\r\n=>请求数:{2}=>用户数:{3}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), request.Url.ToString(), _LineUpCount, _ListUserID.Count);

                // The stored value can already be stale when written, since other handlers change
                // the counter concurrently.
                lock (_RedisClient) RedisClient.Set<int>("LineUpCount", _LineUpCount);

                string taskid = request.QueryString["TaskID"] ?? string.Empty;

                // Branches are tried in order, so a URL carrying both GetLineCount and ActionTag
                // only gets the count.
                if (!string.IsNullOrEmpty(request.QueryString["GetLineCount"]))
                {
                    // Counts above 100 are reported as the fixed text 200; for example, 150 in
                    // flight returns 200, while 42 returns 42.
                    if (_LineUpCount > 100)
                    {
                        byte[] bt = Encoding.UTF8.GetBytes("200");
                        response.OutputStream.Write(bt, 0, bt.Length);
                    }
                    else
                    {
                        byte[] bt = Encoding.UTF8.GetBytes(_LineUpCount.ToString());
                        response.OutputStream.Write(bt, 0, bt.Length);
                    }
                }
                else if (!string.IsNullOrEmpty(request.QueryString["ActionTag"]))
                {
                    Result rs = Result.NONE;

                    var actionTag = request.QueryString["ActionTag"];

                    Console.WriteLine("{0}===>{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), request.Url.ToString());

                    BindingFlags invokeAttr = BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod;
                    // Finds a public static method whose name matches ActionTag exactly; an
                    // unknown name leaves rs as Result.NONE. The method must take the context as
                    // its only argument, otherwise Invoke throws into the generic catch below.
                    MethodInfo actionMethod = typeof(ActionClass).GetMethod(actionTag, invokeAttr);
                    if (actionMethod != null)
                    {

                        object o = actionMethod.Invoke(null, new object[] { context });
                        if (o is Result)
                        {
                            rs = o as Result;
                        }
                    }

                    // Only failed results are logged, together with their description; every
                    // result is still sent back as JSON.
                    if (!rs.IsOK)
                    {
                        Loger.LogW(string.Format("ActionTag==>{0}==>{1}==>{2}", actionTag, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), rs.Description));
                    }

                    string strJson = Tools.PublicMethod._Jserialize.Serialize(rs);

                    byte[] bt = Encoding.UTF8.GetBytes(strJson);
                    response.OutputStream.Write(bt, 0, bt.Length);

                }
                else if (!string.IsNullOrEmpty(taskid))
                {
                    var uid = request.QueryString["UserID"]??string.Empty;

                    // Requests without a UserID, or arriving while more than 500 are in flight,
                    // get an empty body.
                    if (string.IsNullOrEmpty(uid) || _LineUpCount > 500) { response.Close(); return; }
                    int userlineuppos = 1000;
                    lock (_ListUserID)
                    {
                        // A second request for a user already listed gets a failed Result carrying
                        // that user's zero-based position in the list.
                        if (_ListUserID.Contains(uid))
                        {
                            userlineuppos = _ListUserID.IndexOf(uid);
                            Result rs = new Result(false, "用户已存在请求队列中...", null, userlineuppos);
                            string s = Tools.PublicMethod._Jserialize.Serialize(rs);
                            Console.WriteLine("中断请求：" + s);
                            byte[] bt = System.Text.Encoding.UTF8.GetBytes(s);
                            response.OutputStream.Write(bt, 0, bt.Length);
                            response.Close();
                            return;
                        }
                        _ListUserID.Add(uid);
                    }

                    // The ID is taken out again right after being added, so it stays listed only
                    // between these two lock blocks.
                    lock (_ListUserID)
                    {
                        if (_ListUserID.Contains(uid))
                            _ListUserID.Remove(uid);
                    }
                }
                else if (!string.IsNullOrEmpty(request.QueryString["EnlookID"]))
                {
                }

                response.Close();
            }
            catch (HttpListenerException ex)
            {
                Loger.LogW(ex);
            }
            catch (Exception ex)
            {
                Loger.LogW("MainProcess(Type:" + ex.GetType().FullName + ")==>" + ex.Message + "==>" + ex.StackTrace + "==>" + request.Url.ToString());
            }
            finally
            {
                // Runs on every path, including the early returns above, keeping the in-flight
                // counter balanced.
                Interlocked.Decrement(ref _LineUpCount);
                response.Close();
            }
        }
        #endregion

    }
}

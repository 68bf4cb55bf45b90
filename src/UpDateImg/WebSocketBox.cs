/*
 * Runs a WebSocket server with a single "/Task" service and a background worker that hands tasks
 * to connected clients. Start launches the server, then queues a thread-pool loop that polls the
 * task list, broadcasts the available count at most every three minutes, and offers tasks to each
 * open session in turn. A session that gets a task, or whose assignment returns a negative RType,
 * is closed. The static _SendMsgTime throttles the broadcasts, and SendMsg_All_User sends them on
 * the thread pool.
 */
using UpdateImg.Model;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Tools;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace UpdateImg
{
    /// <summary>
    /// WebSocket申请箱
    /// </summary>
    public class WebSocketBox
    {
        /// <summary>
        /// The backing field is set only in the constructor, so this returns the same server for
        /// the object's whole life.
        /// </summary>
        public WebSocketServer TheWebSocketBox { get { return _TheWebSocketBox; } }
        /// <summary>
        /// WebSocket申请箱
        /// </summary>
        private readonly WebSocketServer _TheWebSocketBox = null;
        /// <summary>
        /// 构造
        /// </summary>
        public WebSocketBox(string ip, int port)
        {
            // IPAddress.Parse throws on a malformed address string, so a bad ip makes construction
            // fail before any service is registered.
            _TheWebSocketBox = new WebSocketServer(IPAddress.Parse(ip), port);
            // Start looks up the service host by the same WebPathTag key, so the two must match
            // when Start is called.
            _TheWebSocketBox.AddWebSocketService<WebListenerH5>(WebPathTag);
        }
        /// <summary>
        /// WebSocket服监听的路径Tag
        /// </summary>
        internal static string WebPathTag = "/Task";
        /// <summary>
        /// 启动服务
        /// </summary>
        public void Start()
        {
            //启动服务
            _TheWebSocketBox.Start();
            // The host for WebPathTag is passed in as the state object, and the worker stops at
            // once if it is missing.
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                var wsHost = obj as WebSocketServiceHost;
                if (wsHost == null)
                {
                    Console.WriteLine("异常===>WebSocketServiceHost为null，无法进行任务处理");
                    return;
                }
                // A database error ends the pass, not the loop: it is logged and the loop starts again.
                while (true)
                {
                    // DoWorking returns normally only when the server stops listening, which ends
                    // this worker; an exception waits 10 seconds before retrying.
                    try { DoWorking(wsHost); return; }
                    catch (Exception ex) { Loger.LogW(ex); Thread.Sleep(10000); }
                }
            }, _TheWebSocketBox.WebSocketServices[WebPathTag]);
        }
        /// <summary>
        /// 上次发送MSG的时间
        /// </summary>
        private static DateTime _SendMsgTime = DateTime.Now.AddMinutes(-10);
        /// <summary>
        /// Each pass waits for sessions, reloads the task list, and offers tasks to every open
        /// session, then sleeps five minutes. It runs until IsListening turns false.
        /// </summary>
        private void DoWorking(WebSocketServiceHost wsHost)
        {
            IList<TaskInfo> taskItems;
            WebListenerH5 app;
            TaskInfo2_Find ti;
            Result rs;
            WebSocketSharp.Server.IWebSocketSession wsSession;
            UserTask ut;
            Dictionary<string, object> dic;

            while (true)
            {
                if (!_TheWebSocketBox.IsListening)
                {
                    Console.WriteLine("异常===>_TheWebSocketBox.IsListening == false，无法进行任务处理");
                    break;
                }
                // Without clients there is no one to assign to, so the task list is not even
                // queried.
                if (wsHost.Sessions.Count == 0)
                {
                    Thread.Sleep(10000);
                    continue;
                }

                taskItems = TaskInfo2_Find.GetUserulTaskList();

                if (taskItems.Count == 0)
                {
                    // _SendMsgTime starts ten minutes in the past, so the first check passes and a
                    // broadcast goes out on the first pass.
                    if (DateTime.Now > _SendMsgTime.AddMinutes(3))
                    {
                        SendMsg_All_User(new Result(false, "暂无可分配的任务", 0, 0), wsHost);
                        _SendMsgTime = DateTime.Now;
                    }
                    // The wait grows with the client count: four sessions give a four-second
                    // pause.
                    Thread.Sleep(1000 * wsHost.Sessions.Count);
                    continue;
                }
                if (DateTime.Now > _SendMsgTime.AddMinutes(3))
                {
                    SendMsg_All_User(new Result(true, "当前可接任务数：" + taskItems.Count, taskItems.Count, 1), wsHost);
                    _SendMsgTime = DateTime.Now;
                }
                foreach (var sid in wsHost.Sessions.ActiveIDs)
                {
                    app = wsHost.Sessions[sid] as WebListenerH5;
                    if (app == null) continue;
                    if (app.State != WebSocketState.Open) continue;
                    // Each task attempt waits 500 ms first, so ten tasks cost at least five
                    // seconds per session.
                    for (int i = 0; i < taskItems.Count; i++)
                    {
                        Thread.Sleep(500);
                        ti = taskItems[i] as TaskInfo2_Find;
                        if (ti == null) continue;
                        // Tasks that Check_Task reports for this session are skipped.
                        if (app.Check_Task(ti.id)) continue;
                        rs = TaskInfo2_Find.AddUserTask(app.UserID, ti, app.TaskPrice);
                        // A negative RType ends this session's turn: the result is sent, then the
                        // session is closed if it still exists.
                        if (rs.RType < 0)
                        {
                            app.SendMsg(rs);
                            Thread.Sleep(300);
                            if (wsHost.Sessions.TryGetSession(app.ID, out wsSession))
                            {
                                wsHost.Sessions.CloseSession(app.ID);
                            }
                            break;
                        }
                        // SetTaskID runs whether or not the assignment succeeded, before IsOK is
                        // checked.
                        app.SetTaskID(ti.id);
                        if (rs.IsOK)
                        {
                            ut = rs.Data as UserTask;
                            if (ut == null) continue;
                            // The reply carries the task and user-task identifiers, commission,
                            // short shop name and remark under fixed keys.
                            dic = new Dictionary<string, object>();
                            dic["TaskID"] = ti.id;
                            dic["UTaskID"] = ut.id;
                            dic["UTaskSN"] = ut.tasksn;
                            dic["UTask_Commission"] = ut.commission;
                            dic["ShopName"] = ti.ShopNameShort;
                            dic["Task_Remark"] = ti.remark;
                            app.SendMsg(new Result(true, "成功匹配任务", dic, 100));
                            Thread.Sleep(500);
                            wsHost.Sessions.CloseSession(app.ID);
                            lock (taskItems)
                            {
                                // The matched task leaves the list so later sessions in this pass
                                // are not offered it, and the break stops the index from running
                                // on the shorter list.
                                taskItems.Remove(ti);
                            }
                            break;
                        }
                        // Only the first task of a failed assignment sends the current count to
                        // this session.
                        if (i == 0)
                        {
                            app.SendMsg(new Result(true, "当前可接任务数：" + taskItems.Count, null, 1));
                        }
                    }
                }
                // After all sessions are served, the next pass starts five minutes later.
                Thread.Sleep(300000);
            }
        }
        private void SendMsg_All_User(Result rs, WebSocketServiceHost wsHost)
        {
            // Sending on a pool thread keeps a slow client from stalling the assignment loop.
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                var wsHost2 = obj as WebSocketServiceHost;
                if (wsHost2 == null) return;
                WebListenerH5 app;
                foreach (var sid in wsHost2.Sessions.ActiveIDs)
                {
                    app = wsHost2.Sessions[sid] as WebListenerH5;
                    if (app == null) continue;
                    if (app.State != WebSocketState.Open) continue;
                    app.SendMsg(rs);
                }
            }, wsHost);
        }
    }
}

/*
 * Handles one WebSocket connection per client. On open it accepts only a UserID that User.GetByID
 * finds, reads the task settings from the query string, and closes any other open session for the
 * same user. Results go out as JSON through SendMsg. Each connection also keeps its own list of
 * task IDs recorded by SetTaskID, which Check_Task answers from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tools;
using UpdateImg.Model;
using WebSocketSharp.Server;

namespace UpdateImg
{
    public class WebListenerH5 : WebSocketBehavior
    {
        private int _UserID = 0;
        private double _TaskPrice = 500;
        private int _DownTaskPoint = 0;
        private int _TaskCategory = 0;

        public int UserID
        {
            get { return _UserID; }
            // Set only in OnOpen, from the stored user record rather than from the raw query text.
            private set { _UserID = value; }
        }

        public double TaskPrice { get { return _TaskPrice; } set { _TaskPrice = value; } }

        public int DownTaskPoint { get { return _DownTaskPoint; } set { _DownTaskPoint = value; } }

        public int TaskCategory { get { return _TaskCategory; } set { _TaskCategory = value; } }



        #region CallBack Event Methods


        protected override void OnError(WebSocketSharp.ErrorEventArgs e)
        {
            Console.WriteLine("错误==>" + e.Message);
        }

        protected override void OnOpen()
        {
            int _userid = 0;
            // A missing or non-numeric UserID closes the socket before any database lookup.
            if (!int.TryParse(this.Context.QueryString["UserID"], out _userid))
            {
                this.Context.WebSocket.Close();
                return;
            }

            User user = User.GetByID(_userid);

            if (user == null)
            {
                this.Context.WebSocket.Close();
            }
            else
            {

                // TryParse leaves 0 when DownTaskPoint is missing or invalid.
                int.TryParse(this.Context.QueryString["DownTaskPoint"], out _DownTaskPoint);
                // A missing or invalid TaskPrice falls back to 500; for example, 12.5 is kept
                // while abc gives 500.
                if (!double.TryParse(this.Context.QueryString["TaskPrice"], out _TaskPrice)) _TaskPrice = 500;

                UserID = user.id;

                var count = this.Sessions.Count;
                Console.WriteLine("OnOpen->UserEndPoint:{0},UserID:{1},当前用户数：{2}", this.Context.UserEndPoint.ToString(), this.UserID, count);

                var str = string.Format("OnOpen->UserEndPoint:{0},UserID:{1},{2}", this.Context.UserEndPoint.ToString(), this.UserID, DateTime.Now.ToString());
                Loger.LogW(str);

                // Closes every other session with the same UserID, so the newest connection for a
                // user replaces older ones.
                foreach (var item in this.Sessions.ActiveIDs)
                {
                    var session = this.Sessions[item] as WebListenerH5;
                    if (session != null && (session != this && session.UserID == this.UserID))
                    {
                        this.Sessions.CloseSession(session.ID);
                    }
                }
            }
        }

        protected override void OnClose(WebSocketSharp.CloseEventArgs e)
        {
            var str = string.Format("OnClose->UserEndPoint:{0},UserID:{1},{2}", this.Context.UserEndPoint.ToString(), this.UserID, DateTime.Now.ToString());
            Loger.LogW(str);
        }

        protected override void OnMessage(WebSocketSharp.MessageEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Data)) return;

            Console.WriteLine("来至客户端的消息：" + e.Data);
        }
        #endregion

        public void SendMsg(Result rs)
        {
            string msg = PublicMethod._Jserialize.Serialize(rs);

            // Send failures, such as a closed connection, are ignored, so callers get no signal of
            // them.
            try
            {
                this.Send(msg);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 设置当前用户编辑过的任务ID
        /// </summary>
        /// <param name="taskID">任务ID</param>
        public void SetTaskID(int taskID)
        {
            // Locking the list keeps concurrent SetTaskID and Check_Task calls consistent;
            // duplicate IDs are not stored.
            lock (_ListTaskIDs)
            {
                if (!_ListTaskIDs.Contains(taskID))
                    _ListTaskIDs.Add(taskID);
            }
        }

        /// <summary>
        /// 检查当前用户是否编辑过该任务ID
        /// </summary>
        /// <param name="taskID">任务ID</param>
        public bool Check_Task(int taskID)
        {
            lock (_ListTaskIDs)
            {
                return _ListTaskIDs.Contains(taskID);
            }
        }

        private readonly List<int> _ListTaskIDs = new List<int>();

    }
}

/*
 * Keeps a doubly linked chain of TD_User nodes starting at TD_Main._Top; each node runs its own
 * thread-pool loop that drains a private task queue. New tasks enter only at the head. A user that
 * does not complete a task adds itself to the task's UserIDs_Not list and passes the task to the
 * next node. A task therefore walks down the chain until one user succeeds and unlinks itself, or
 * the tail drops it. TD_Main.LOCKER guards the links and the queue operations, and UserSessionInfo
 * is a separate serializable per-user record with a static map keyed by user ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UpdateImg;
using UpdateImg.Model;

namespace UpdateImg
{
    class TD_Main
    {
        /// <summary>
        /// Shared lock for chain links and for every Enqueue and Dequeue on the per-user queues.
        /// </summary>
        public static readonly object LOCKER = new object();

        /// <summary>
        /// Head of the chain: null while no user is registered, and moved to the next node when the
        /// head removes itself.
        /// </summary>
        public static TD_User _Top = null;

        /// <summary>
        /// Synchronized on a static method locks the TD_Main type, so two first calls cannot both
        /// create a head.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Add_User(int userID)
        {
            if (_Top == null)
            {
                _Top = new TD_User(userID);
                _Top.Start_Doing();
                Console.WriteLine("user_Index===>" + _Top.GetIndex());
            }
            else
            {
                lock (LOCKER)
                {
                    // Duplicate user IDs are ignored, so this method adds each ID at most once.
                    TD_User tempUser = _Top.FindUser(userID);
                    if (tempUser == null)
                    {
                        // New users go after the current tail, so a user's index equals the number
                        // of users before it.
                        TD_User lastUser = _Top.GetLastUser();

                        TD_User user = lastUser.Append(userID);

                        Console.WriteLine("user_Index===>" + user.GetIndex());
                    }
                }
            }
        }




        public static void Put_Task(int taskID)
        {
            // With no users the task is dropped rather than queued.
            if (_Top == null) return;


            TD_Task tempTask = new TD_Task(taskID);

            lock (LOCKER)
            {
                // Checked again under the lock because RemoveMe may clear _Top between the first
                // check and here.
                if (_Top != null) _Top.Tasks.Enqueue(tempTask);
            }
        }







        public static void Remove_User(int userID)
        {
            if (_Top == null) return;

            // FindUser walks from the head; an unknown ID leaves the chain unchanged.
            TD_User tempUser = _Top.FindUser(userID);

            if (tempUser != null)
            {
                tempUser.RemoveMe();
            }
        }

        public static void Remove_Task(string task)
        {
        }

    }

    #region 商组任务

    public class TD_Task
    {


        public int TaskID
        {
            get { return _TaskID; }

        }


        /// <summary>
        /// Users that already had this task and did not complete it; a worker whose own ID is
        /// listed skips processing.
        /// </summary>
        public IList<int> UserIDs_Not
        {
            get { return _UserIDs_Not; }
        }

        private readonly int _TaskID = 0;
        private readonly List<int> _UserIDs_Not = new List<int>();

        /// <summary>
        /// When false, a worker that dequeues the task discards it without processing it or passing
        /// it on.
        /// </summary>
        private bool _IsEnable = true;

        public TD_Task(int taskID)
        {
            _TaskID = taskID;
        }

        public bool IsEnable { get { return _IsEnable; } set { _IsEnable = value; } }
    }

    #endregion

    public class TD_User
    {
        private readonly int _UserID = 0;

        /// <summary>
        /// _Parent points toward the head and _Childer toward the tail; both are changed under
        /// TD_Main.LOCKER in Append and RemoveMe.
        /// </summary>
        private TD_User _Parent = null;
        private TD_User _Childer = null;

        internal readonly Queue<TD_Task> Tasks = new Queue<TD_Task>();

        public TD_User(int userID)
        {
            _UserID = userID;
        }


        /// <summary>
        /// Counts parents recursively: the head is 0 and the third node is 2, so the cost grows
        /// with depth.
        /// </summary>
        public int GetIndex()
        {
            if (_Parent == null) return 0;

            return _Parent.GetIndex() + 1;
        }

        public TD_User GetLastUser()
        {
            if (_Childer == null)
            {
                return this;
            }
            else
            {
                return _Childer.GetLastUser();
            }
        }

        /// <summary>
        /// Searches only this node and its successors, so call it on the head to search the whole
        /// chain.
        /// </summary>
        public TD_User FindUser(int userID)
        {
            if (_UserID == userID)
            {
                return this;
            }
            else if (_Childer == null)
            {
                return null;
            }
            else
            {
                return _Childer.FindUser(userID);
            }
        }

        /// <summary>
        /// Sets this node's child unconditionally, so it must be called on the tail; called on any
        /// other node it would cut off the existing successors. The new node's worker starts before
        /// the node is returned.
        /// </summary>
        public TD_User Append(int userID)
        {
            lock (TD_Main.LOCKER)
            {
                TD_User user = new TD_User(userID);

                user._Parent = this;
                _Childer = user;

                user.Start_Doing();

                return user;
            }
        }

        public void RemoveMe()
        {
            lock (TD_Main.LOCKER)
            {
                if (TD_Main._Top == this)
                {
                    // Removing the head promotes its child, or leaves null if it was alone.
                    TD_Main._Top = _Childer;
                }
                if (_Parent != null)
                {
                    _Parent._Childer = _Childer;
                }
                if (_Childer != null)
                {
                    _Childer._Parent = _Parent;
                }

                _Parent = null;
                _Childer = null;
                // Stops this node's worker loop after its current iteration; tasks still in its
                // queue are not moved elsewhere.
                _IsStart = false;
            }
        }

        /// <summary>
        /// _IsRuning prevents a second worker for the same node; _IsStart is the loop condition
        /// that RemoveMe clears.
        /// </summary>
        bool _IsRuning = false;
        bool _IsStart = true;

        public bool Func_Doing(TD_Task theTask)
        {
            Console.WriteLine("Func_Doing==>{0},_UserID:{1},TaskID:{2}", DateTime.Now, _UserID, theTask.TaskID);

            // Returns false after a half-second pause, so as written each task is passed down the
            // whole chain.
            System.Threading.Thread.Sleep(500);
            return false;
        }

        internal void Start_Doing()
        {
            if (_IsRuning) return;

            _IsRuning = true;
            System.Threading.ThreadPool.QueueUserWorkItem(obj =>
            {
                while (_IsStart)
                {
                    // Count is read outside the lock; an empty queue waits one second before
                    // checking again.
                    if (Tasks.Count == 0)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    else
                    {
                        TD_Task atask;
                        lock (TD_Main.LOCKER)
                        {
                            atask = Tasks.Dequeue();
                        }
                        if (atask == null)
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                        else
                        {
                            // Disabled tasks are dropped here and never forwarded.
                            if (!atask.IsEnable) continue;

                            bool isOK = false;

                            // A user already listed counts as a failure, so the task still moves
                            // on.
                            if (!atask.UserIDs_Not.Contains(_UserID))
                            {
                                isOK = Func_Doing(atask);
                            }

                            if (isOK)
                            {
                                // Success unlinks this user, which also ends this loop.
                                RemoveMe();
                            }
                            else
                            {
                                lock (atask.UserIDs_Not)
                                {
                                    if (!atask.UserIDs_Not.Contains(_UserID))
                                    {
                                        // Records this user for later nodes. With chain A, B, C: A
                                        // fails, the list becomes [A] and B receives the task;
                                        // after C fails the list holds [A, B, C] and, with no
                                        // child left, the task goes nowhere.
                                        atask.UserIDs_Not.Add(_UserID);
                                    }
                                }
                                if (_Childer != null)
                                {
                                    lock (TD_Main.LOCKER)
                                    {
                                        _Childer.Tasks.Enqueue(atask);
                                    }
                                }

                            }
                        }
                    }
                }

                // Reached only once _IsStart is cleared; clearing _IsRuning marks that no worker
                // is active for this node.
                _IsStart = false;
                _IsRuning = false;

            });
        }

    }

    [Serializable]
    public class UserSessionInfo
    {
        public int ID { get { return _ID; } set { _ID = value; } }

        public DateTime SessionTime { get { return _SessionTime; } set { _SessionTime = value; } }

        public bool IsLook { get { return _IsLook; } set { _IsLook = value; } }

        public string ClientSessionID { get { return _ClientSessionID; } set { _ClientSessionID = value; } }

        public double TaskPrice { get { return _TaskPrice; } set { _TaskPrice = value; } }

        public int DownTaskPoint { get { return _DownTaskPoint; } set { _DownTaskPoint = value; } }

        public int TaskCategory { get { return _TaskCategory; } set { _TaskCategory = value; } }

        private int _ID = 0;
        private DateTime _SessionTime = DateTime.Now;
        private bool _IsLook = true;
        private string _ClientSessionID = string.Empty;
        private double _TaskPrice = 500;//本次任务的卖价
        private int _DownTaskPoint = 0;//任务方向
        private int _TaskCategory = 0;//任务类型
        private WebListenerH5 _TheWebListenerH5 = null;
        /// <summary>
        /// Shared map from user ID to session record; lookups lock the dictionary itself.
        /// </summary>
        internal static readonly Dictionary<int, UserSessionInfo> __Map = new Dictionary<int, UserSessionInfo>();

        public UserSessionInfo() { }

        /// <summary>
        /// theH5 must not be null, since its session ID is copied at once.
        /// </summary>
        public UserSessionInfo(int id, WebListenerH5 theH5)
        {
            _ID = id;
            _TheWebListenerH5 = theH5;
            ClientSessionID = theH5.ID;
        }

        /// <summary>
        /// Writes fixed reply fields into the caller's dictionary, replacing any values under those
        /// keys; without a bound socket the dictionary is left unchanged.
        /// </summary>
        public void SendMsgToClient(Dictionary<string, object> ps)
        {
            if (_TheWebListenerH5 != null)
            {
                ps["Action"] = "TEST";
                ps["UserID"] = ID;
                ps["FromID"] = _TheWebListenerH5.ID;
                ps["RTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                ps["IsOK"] = true;
            }
        }



        private void DoTask()
        {
            IList<TaskInfo> list = TaskInfo2_Find.GetUserulTaskList();

            foreach (TaskInfo info in list)
            {
                // Keys are copied to a list so the map can change while users are visited; users
                // removed since the copy are skipped below.
                var arr = UserSessionInfo.__Map.Keys.ToList();
                foreach (int userID in arr)
                {
                    UserSessionInfo aUser = null;
                    lock (UserSessionInfo.__Map)
                    {
                        if (UserSessionInfo.__Map.ContainsKey(userID))
                        {
                            aUser = UserSessionInfo.__Map[userID];
                        }
                    }
                    if (aUser == null) continue;

                }


            }
        }


        private bool Check_Is_TaskOK(UserSessionInfo uInfo)
        {




            return false;
        }
    }
}

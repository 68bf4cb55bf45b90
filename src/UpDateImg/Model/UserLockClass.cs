/*
 * Hands out one UserLockClass per user ID, created on first request and kept in a static
 * dictionary. Later calls with the same ID return that same instance, and nothing here removes
 * entries.
 */
namespace UpdateImg.Model
{
    using System.Collections.Generic;
    using Tools;
    using UpdateImg.Model;

    public class UserLockClass
    {
        private static readonly Dictionary<int, UserLockClass> LockInfos = new Dictionary<int, UserLockClass>();
        private readonly int _UserID = 0;

        protected UserLockClass(int userID)
        {
            this._UserID = userID;
        }

        public static UserLockClass GetLockInfo(int userID)
        {
            UserLockClass rsUserLockClass = null;
            // The check-and-add runs under a lock on Result.NONE, so two threads asking for a new
            // ID get the same instance.
            lock (Result.NONE)
            {
                if (!LockInfos.ContainsKey(userID))
                {
                    LockInfos.Add(userID, new UserLockClass(userID));
                }
                rsUserLockClass = LockInfos[userID];
            }
            return rsUserLockClass;
        }

        public int UserID
        {
            get
            {
                return this._UserID;
            }
        }
    }
}

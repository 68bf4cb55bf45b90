/*
 * Represents one entry of zxjy_scorelog, which records a change to a user's score together with
 * the totals before and after it. The current total is derived rather than read: GetSumByUser adds
 * up score_info over all of the user's entries. Insert takes that sum as original_score, adds the
 * change to get score_now, writes the row, and reads it back through GetByID and PrepareModel.
 * Equality and hashing use id alone.
 */
using System;

using System.Data;
using MySql.Data.MySqlClient;
using Tools;

namespace UpdateImg.Model
{
    /// <summary>
    /// 误差记录
    /// </summary>
    [Serializable]
    public class ScoreLog : ICloneable
    {

        #region Model
        private int _id;
        private int _userid;
        /// <summary>
        /// For rows written by Insert, score_now always equals original_score plus score_info.
        /// </summary>
        private int _original_score;
        private int _score_info;
        private int _score_now;
        private string _description;
        /// <summary>
        /// Set by UNIX_TIMESTAMP(NOW()) on insert, so it holds seconds since the epoch by the
        /// database clock.
        /// </summary>
        private int _add_time;
        /// <summary>
        /// ID
        /// </summary>
        public int id
        {
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// 操作员
        /// </summary>
        public int userid
        {
            set { _userid = value; }
            get { return _userid; }
        }
        /// <summary>
        /// 原始误差
        /// </summary>
        public int original_score
        {
            set { _original_score = value; }
            get { return _original_score; }
        }
        /// <summary>
        /// 修改的误差
        /// </summary>
        public int score_info
        {
            set { _score_info = value; }
            get { return _score_info; }
        }
        /// <summary>
        /// 修改后的误差
        /// </summary>
        public int score_now
        {
            set { _score_now = value; }
            get { return _score_now; }
        }
        /// <summary>
        /// 备注
        /// </summary>
        public string description
        {
            set { _description = value; }
            get { return _description; }
        }
        /// <summary>
        /// 添加时间
        /// </summary>
        public int add_time
        {
            set { _add_time = value; }
            get { return _add_time; }
        }
        #endregion Model
        #region ICloneable 成员
        /// <summary>
        /// A shallow copy; with only ints and a string as fields, the copy shares nothing mutable.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion
        /// <summary>
        /// Two entries are equal when their ids match, so unsaved entries with id 0 compare equal
        /// to each other.
        /// </summary>
        public override bool Equals(object obj)
        {
            ScoreLog doc = obj as ScoreLog;
            if (doc != null && doc.id == this.id) return true;
            else return false;
        }
        public override int GetHashCode()
        {
            return this.id.GetHashCode();
        }
        #region
        /// <summary>
        /// Expects the reader on a row that contains every listed column. NULL numeric columns
        /// become 0.
        /// </summary>
        internal static ScoreLog PrepareModel(IDataReader dr)
        {
            ScoreLog theInfo = new ScoreLog();
            theInfo.id = DbValue.GetInt(dr["id"]) ?? 0;
            theInfo.userid = DbValue.GetInt(dr["userid"]) ?? 0;
            theInfo.original_score = DbValue.GetInt(dr["original_score"]) ?? 0;
            theInfo.score_info = DbValue.GetInt(dr["score_info"]) ?? 0;
            theInfo.score_now = DbValue.GetInt(dr["score_now"]) ?? 0;
            theInfo.description = DbValue.GetString(dr["description"]);
            theInfo.add_time = DbValue.GetInt(dr["add_time"]) ?? 0;
            return theInfo;
        }
        #endregion
        #region
        private static readonly string SQL_GetByID = "SELECT * FROM zxjy_scorelog WHERE id=?id";
        /// <summary>
        /// Returns null when no row matches. Insert relies on that null to detect a failed write.
        /// </summary>
        public static ScoreLog GetByID(int id)
        {
            ScoreLog theInfo = null;
            IDataParameter[] paras = new IDataParameter[] 
            {
              AccessDB_MySql.AddInParam("?id",  MySqlDbType.Int32, 11, id)
            };
            AccessDB_MySql.ME.SelectReader(SQL_GetByID, paras, reader =>
            {
                if (reader.Read())
                {
                    theInfo = PrepareModel(reader);
                }
            });
            return theInfo;
        }

        #endregion


        #region
        /// <summary>
        /// SUM over a user with no entries yields one row holding NULL rather than no row.
        /// </summary>
        private static readonly string SQL_GetSumByUser = "SELECT  SUM(score_info) FROM  zxjy_scorelog WHERE userid=?userid ";

        public static int GetSumByUser(User theUser)
        {
            int sumCount = 0;
            IDataParameter[] paras = new IDataParameter[] 
            {
                AccessDB_MySql.AddInParam("?userid",  MySqlDbType.Int32, 11, theUser.id)
            };
            AccessDB_MySql.ME.SelectReader(SQL_GetSumByUser, paras, reader =>
            {
                // The DBNull check turns a user with no entries into a total of 0. Convert.ToInt32
                // throws OverflowException if the sum falls outside the int range.
                if (reader.Read() && reader[0] != DBNull.Value)
                {
                    sumCount = Convert.ToInt32(reader[0]);
                }
            });
            return sumCount;
        }
        #endregion

        #region
        private static readonly string SQL_Insert = @"
INSERT INTO zxjy_scorelog(userid, original_score, score_info, score_now, description, add_time) 
VALUES (?in_userid, ?in_original_score, ?in_score_info, ?in_score_now, ?in_description, UNIX_TIMESTAMP(NOW())  ); ";
        /// <summary>
        /// 新增
        /// </summary>
        public static Result Insert(User theUser, int score_info, string description)
        {
            // Existing entries of 5 and -2 give an original_score of 3. A score_info of 4 then
            // gives a score_now of 7, and both totals are stored with the change.
            int original_score = GetSumByUser(theUser);
            int score_now = original_score + score_info;
            IDataParameter[] paras = new IDataParameter[] 
            {
                AccessDB_MySql.AddInParam("?in_userid", MySqlDbType.Int32, 11, theUser.id), 
                AccessDB_MySql.AddInParam("?in_original_score", MySqlDbType.Int32, 11, original_score), 
                AccessDB_MySql.AddInParam("?in_score_info", MySqlDbType.Int32, 11, score_info), 
                AccessDB_MySql.AddInParam("?in_score_now", MySqlDbType.Int32, 11, score_now), 
                AccessDB_MySql.AddInParam("?in_description", MySqlDbType.VarChar, 250, description)
            };
            // Stays 0 when the insert reports failure, which the check below treats as failure.
            int id = 0;
            Result rsNew = AccessDB_MySql.Execute_More(SQL_Insert, paras, true);
            if (rsNew.IsOK)
            {
                id = Convert.ToInt32(rsNew.Data);
            }
            // This runs even when id is 0, and the id check that follows then reports failure
            // whatever it returns.
            ScoreLog theInfo = GetByID(id);
            // On success, the stored row read back from the table is carried as the Result data.
            if ((id == 0) || (theInfo == null)) return new Result(false, "新增记录失败"); else return new Result(true, string.Empty, theInfo, 0);
        }
        #endregion



    }
}

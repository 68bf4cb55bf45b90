/*
 * Maps rows of the lorbetor_banklist MySQL table into BankListInfo objects and offers static
 * lookups by record id, by user id and by bank account. Each lookup builds a parameter array with
 * AccessDB_MySql.AddInParam and passes the SQL plus a callback to AccessDB_MySql.ME.SelectReader.
 * The callback reads at most one row and turns it into an object through PrepareModel. Equality
 * and hashing look only at id, so list and set operations treat records with the same id as the
 * same record.
 */
using System;
using MySql.Data.MySqlClient;

namespace UpdateImg.Model
{
	[Serializable]
	public class BankListInfo : ICloneable
	{
		#region 构造函数

		public BankListInfo()
		{
		}
		#endregion

		#region 属性

		private int _id;

		private int _userid;

		private string _truename;

		private string _phone;

		private int _bankcatalog;

		private string _bankaccount;

		private byte _status;

		private int _time;

		private string _bankname;

		private string _bankaddress;

		private byte _isdefault;

		private string _subbranch;

		public int id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

		public int userid
		{
			get
			{
				return _userid;
			}
			set
			{
				_userid = value;
			}
		}

		public string truename
		{
			get
			{
				return _truename;
			}
			set
			{
				_truename = value;
			}
		}

		public string phone
		{
			get
			{
				return _phone;
			}
			set
			{
				_phone = value;
			}
		}

		public int bankCatalog
		{
			get
			{
				return _bankcatalog;
			}
			set
			{
				_bankcatalog = value;
			}
		}

		public string bankAccount
		{
			get
			{
				return _bankaccount;
			}
			set
			{
				_bankaccount = value;
			}
		}

		public byte status
		{
			get
			{
				return _status;
			}
			set
			{
				_status = value;
			}
		}

		public int time
		{
			get
			{
				return _time;
			}
			set
			{
				_time = value;
			}
		}

		public string bankName
		{
			get
			{
				return _bankname;
			}
			set
			{
				_bankname = value;
			}
		}

		public string bankAddress
		{
			get
			{
				return _bankaddress;
			}
			set
			{
				_bankaddress = value;
			}
		}

		public byte isdefault
		{
			get
			{
				return _isdefault;
			}
			set
			{
				_isdefault = value;
			}
		}

		public string subbranch
		{
			get
			{
				return _subbranch;
			}
			set
			{
				_subbranch = value;
			}
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// 这个类的拷贝克隆
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// MemberwiseClone gives a shallow copy; every field is an int, byte or immutable
			// string, so the copy shares no state that can be changed through the original.
			return this.MemberwiseClone();
		}
		#endregion

		#region override object's Methods
		//这段是为了让List<T>.Contains()方法能够使用T.Equals()来判断是否相等
		public override bool Equals(object obj)
		{
			BankListInfo item = obj as BankListInfo;
			// The as cast turns a null or non-BankListInfo argument into false; two objects with
			// equal id are equal even when every other field differs.
			if (item != null && item.id == id) return true;
			return false;
		}

		public override int GetHashCode()
		{
			// The hash comes from id alone to stay consistent with Equals, so changing id while
			// the object sits in a hashed collection makes it unfindable there.
			return this.id.GetHashCode();
		}
		#endregion

		/// <summary>
		/// 从数据读入器中准备一个(多个)本对象
		/// </summary>
		/// <param name="dr"></param>
		/// <returns></returns>
		internal static BankListInfo PrepareModel(System.Data.IDataReader dr)
		{
			// Reads the reader's current row by column name, so the caller must already have
			// called Read and the result set must contain all twelve columns.
			BankListInfo theInfo = new BankListInfo();
			// The numeric getters return nullable values, and a missing value falls back to 0
			// here; string columns take whatever DbValue.GetString returns.
			theInfo.id = DbValue.GetInt(dr["id"]) ?? 0;
			theInfo.userid = DbValue.GetInt(dr["userid"]) ?? 0;
			theInfo.truename = DbValue.GetString(dr["truename"]);
			theInfo.phone = DbValue.GetString(dr["phone"]);
			theInfo.bankCatalog = DbValue.GetInt(dr["bankCatalog"]) ?? 0;
			theInfo.bankAccount = DbValue.GetString(dr["bankAccount"]);
			theInfo.status = DbValue.GetByte(dr["status"]) ?? 0;
			theInfo.time = DbValue.GetInt(dr["time"]) ?? 0;
			theInfo.bankName = DbValue.GetString(dr["bankName"]);
			theInfo.bankAddress = DbValue.GetString(dr["bankAddress"]);
			theInfo.isdefault = DbValue.GetByte(dr["isdefault"]) ?? 0;
			theInfo.subbranch = DbValue.GetString(dr["subbranch"]);
			return theInfo;
		}

		#region 静态属性
		private static readonly string SQL_GetByID = "SELECT * FROM lorbetor_banklist WHERE id=?id";
		public static BankListInfo GetByID(int id)
		{
			BankListInfo theInfo = null;
			var paras = new System.Data.IDataParameter[]{
				AccessDB_MySql.AddInParam("?id",MySqlDbType.Int32,11,id),//数据库ID
			};
			AccessDB_MySql.ME.SelectReader(SQL_GetByID, paras,
				reader =>
				{
					// Only the first row is read; when no row matches, theInfo stays null and the
					// method returns null.
					if (reader.Read())
					{
						theInfo = PrepareModel(reader);
					}
				});
			return theInfo;
		}

		private static readonly string SQL_GetByID2 = "SELECT  * FROM lorbetor_banklist WHERE  userid=?userid ORDER BY time DESC ";
		/// <summary>
		/// Despite its name this looks up by user id; ORDER BY time DESC puts the largest time
		/// first, so for rows with time 100 and 200 the 200 row is returned.
		/// </summary>
		public static BankListInfo GetByID2(int userID)
		{
			BankListInfo theInfo = null;
			var paras = new System.Data.IDataParameter[]{
				AccessDB_MySql.AddInParam("?userid",MySqlDbType.Int32,11,userID),
			};
			AccessDB_MySql.ME.SelectReader(SQL_GetByID2, paras,
				reader =>
				{
					if (reader.Read())
					{
						theInfo = PrepareModel(reader);
					}
				});
			return theInfo;
		}

		private static readonly string SQL_GetByBankAccount_Count = "SELECT COUNT(1) FROM lorbetor_banklist WHERE bankaccount = ?bankaccount";
		public static int GetByBankAccount_Count(string bankaccount)
		{
			int rsInt = 0;
			var paras = new System.Data.IDataParameter[]{
				AccessDB_MySql.AddInParam("?bankaccount",MySqlDbType.VarChar,50,bankaccount),
			};
			AccessDB_MySql.ME.SelectReader(SQL_GetByBankAccount_Count, paras,
				reader =>
				{
					if (reader.Read())
					{
						// COUNT(1) always yields one row, and Convert.ToInt32 turns the database
						// count value into an int; rsInt stays 0 if nothing is read.
						rsInt = Convert.ToInt32(reader[0]);
					}
				});
			return rsInt;
		}

		private static readonly string SQL_GetByBankAccount = "SELECT * FROM lorbetor_banklist WHERE bankaccount = ?bankaccount";
		public static BankListInfo GetByBankAccount(string bankaccount)
		{
			// A null or empty account returns null without querying; GetByBankAccount_Count has no
			// such guard.
			if (String.IsNullOrEmpty(bankaccount)) return null;
			BankListInfo theInfo = null;
			var paras = new System.Data.IDataParameter[]{
				AccessDB_MySql.AddInParam("?bankaccount",MySqlDbType.VarChar,50,bankaccount),
			};
			AccessDB_MySql.ME.SelectReader(SQL_GetByBankAccount, paras,
				reader =>
				{
					if (reader.Read())
					{
						// If several rows share the account, only the first one the database
						// returns is used, and without ORDER BY which row comes first is not
						// fixed.
						theInfo = PrepareModel(reader);
					}
				});
			return theInfo;
		}
		#endregion
	}
}

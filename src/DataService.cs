/*
 * Stores users, settings, journals and teller records in SQLite and keeps the Cache lists in step
 * with each write. The constructor opens Journal.db beside the executable and seeds two users when
 * InitCreate with the bundled script returns true. Each teller change runs in one transaction, in
 * this order: record the description as a summary, find the owning journal through Cache.JFind,
 * and work out TMoney and TellerId. It then renumbers and rebalances every later record up to the
 * next journal's start. Failures are logged, rolled back and rethrown wrapped in a new Exception.
 */
using System.Collections.Generic;
using System.Data.Common;
using Paway.Helper;
using Paway.Utils.Data;
using System;
using System.IO;
using Paway.Forms;
using System.Linq;
using Journal.Properties;

namespace Journal
{
	/// <summary>
	/// 数据服务
	/// </summary>
	public class DataService : SQLiteHelper
	{
		#region Admin

		public const string dbName = "Journal.db";

		public DataService()
		{
			string path = AppDomain.CurrentDomain.BaseDirectory;
			path = Path.Combine(path, dbName);
			this.InitConnect(path);
			if (this.InitCreate(Resources.script))
			{
				var user = new UserInfo();
				user.Name = "admin";
				// Passwords are stored as the MD5 of the password followed by the suffix Journal.
				// ToLogon and UpdatePad compare against this same form.
				user.Pad = EncryptHelper.EncryptMD5("adminJournal");

				this.Insert(user);

				user.Name = "出纳员";
				user.Pad = EncryptHelper.EncryptMD5("123Journal");
				this.Insert(user);
			}
		}

		/// <summary>
		/// 转义SQL字符串中的单引号
		/// </summary>
		private static string Escape(string value)
		{
			// Doubles each single quote so the value can sit inside a quoted SQL literal in the
			// Name filters below. A null value passes through as null.
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// 带入凭证
		/// </summary>
		public void Add(TellerInfo teller)
		{
			DbCommand cmd = null;
			try
			{
				cmd = TransStart();

				// Runs inside the same transaction, so the summary row is rolled back with the
				// rest when a later step fails.
				AddSummary(teller.Desc, cmd);

				var journal = Cache.JFind(teller.DateTime);
				// Selects records from the start of the journal's first day up to, but not
				// including, the new record's time, newest first, so list[0] is the record just
				// before it. Example: for a journal from 1 Mar and a record at 5 Mar 10:00, rows
				// from 1 Mar 00:00 to before 5 Mar 10:00 are selected.
				string filter = string.Format("DateTime >= '{0:yyyy-MM-dd 00:00:00}'", journal.DateTime);
				filter = string.Format("{0} and DateTime < '{1:yyyy-MM-dd HH:mm:ss}' order by DateTime desc", filter, teller.DateTime);
				var list = this.Find<TellerInfo>(filter, cmd);
				double tMoney;
				// When a predecessor exists, the balance continues from its TMoney and, unless
				// AutoId is set, numbering continues from its TellerId. When there is none, the
				// balance starts from the journal's opening Money and the numbering from 0.
				if (list.Count > 0)
				{
					if (!Config.AutoId)
					{
						journal.Index = list[0].TellerId;
					}
					tMoney = list[0].TMoney;
				}
				else
				{
					if (!Config.AutoId)
					{
						journal.Index = 0;
					}
					tMoney = journal.Money;
				}
				// With AutoId, the caller's TellerId is kept and becomes the journal's counter;
				// otherwise the record takes the next number. Example: a predecessor numbered 7
				// gives this record 8 and sets journal.Index to 8.
				if (!Config.AutoId)
				{
					teller.TellerId = ++journal.Index;
				}
				else
				{
					journal.Index = teller.TellerId;
				}
				// Example: a predecessor balance of 500 and Money of -120 give TMoney 380.
				teller.TMoney = tMoney + teller.Money;
				Cache.Update(teller);

				// Must come after the assignments above, because the later records are numbered on
				// from journal.Index and rebalanced from teller.TMoney.
				Update(journal, teller, cmd);//修改此日期记账本之后的切片日期数据

				this.Update(journal, cmd, "Index");
				this.Update(teller, cmd, "TMoney", "TellerId");

				TransCommit(cmd);
			}
			catch (Exception err)
			{
				DataBase.log.Error(err);
				TransError(cmd, err);
				throw new Exception(string.Empty, err);
			}
			finally
			{
				CommandEnd(cmd);
				// AutoId covers a single call; resetting it in finally clears it even when the
				// call fails.
				Config.AutoId = false;
			}
		}

		/// <summary>
		/// Changes a record's amount by backing the old Money out of TMoney and adding the new
		/// Money. Example: TMoney 380 with Money -120 changed to -100 becomes 400. When the
		/// record's JournalId equals the found journal's Id, the journal's Money is set to the new
		/// amount too. journal.Index becomes TellerId plus index, and the following records are
		/// numbered from there.
		/// </summary>
		public void Update(TellerInfo teller, double money, int index = 0)
		{
			DbCommand cmd = null;
			try
			{
				cmd = TransStart();

				AddSummary(teller.Desc, cmd);

				var journal = Cache.JFind(teller.DateTime);
				teller.TMoney -= teller.Money;
				teller.Money = money;
				teller.TMoney += teller.Money;
				Cache.Update(teller);

				if (teller.JournalId == journal.Id)
				{
					journal.Money = teller.Money;
				}
				journal.Index = teller.TellerId + index;

				Update(journal, teller, cmd);//修改此日期记账本之后的切片日期数据

				this.Update(journal, cmd, "Index", "Money");
				this.Update(teller, cmd, "Money", "TMoney");

				TransCommit(cmd);
			}
			catch (Exception err)
			{
				DataBase.log.Error(err);
				TransError(cmd, err);
				throw new Exception(string.Empty, err);
			}
			finally
			{
				CommandEnd(cmd);
				Config.AutoId = false;
			}
		}

		/// <summary>
		/// 将此记账本日期数据后续切片的的TMoney余额更新为新计算值
		/// </summary>
		/// <param name="journal">记账本</param>
		/// <param name="teller">修改的记录</param>
		/// <param name="cmd">数据处理对象</param>
		private void Update(JournalInfo journal, TellerInfo teller, DbCommand cmd)
		{
			//累加后续切片段中所有切片的余额
			double tMoney = teller.TMoney;

			//记账本日期之后的所有切片
			var tellers = AllTeller(journal, teller, cmd);
			// With no later records there is nothing to renumber, and journal.Index keeps the
			// value the caller set.
			if (tellers.Count == 0)
			{
				return;
			}
			//修改切片余额，并更新缓冲池
			for (int i = 0; i < tellers.Count; i++)
			{
				// Each later balance is the previous balance plus that record's Money, and each
				// number is the next journal.Index. Example: teller TMoney 400 followed by Money
				// 50 and -30 gives balances 450 and 420.
				tMoney += tellers[i].Money;
				tellers[i].TellerId = ++journal.Index;
				tellers[i].TMoney = tMoney;
				Cache.Update(tellers[i]);
			}
			//批量更新
			Update(tellers, cmd, "TMoney", "TellerId");
		}

		/// <summary>
		/// Selects records strictly after the teller's time, in time order, excluding the teller
		/// itself by Id. The upper bound is the start day of the first journal returned among those
		/// beginning on or after the following day; when there is none, there is no upper bound.
		/// </summary>
		private IList<TellerInfo> AllTeller(JournalInfo journal, TellerInfo teller, DbCommand cmd)
		{
			//获取下一期记账本
			string filter = string.Format("DateTime >= '{0:yyyy-MM-dd 00:00:00}'", journal.DateTime.AddDays(1));
			var list = this.Find<JournalInfo>(filter, cmd);
			if (list.Count > 0)
			{
				filter = string.Format("DateTime < '{0:yyyy-MM-dd 00:00:00}'", list[0].DateTime);
			}
			else
			{
				filter = "1=1";//没有下一期记账本则不限制结束日期
			}
			filter = string.Format("{0} and DateTime > '{1:yyyy-MM-dd HH:mm:ss}' and Id != {2} order by DateTime", filter, teller.DateTime, teller.Id);
			return this.Find<TellerInfo>(filter, cmd);
		}

		/// <summary>
		/// 添加摘要表
		/// </summary>
		/// <param name="desc">摘要</param>
		/// <param name="cmd">数据处理对象</param>
		public void AddSummary(string desc, DbCommand cmd)
		{
			// Descriptions are matched against the cache, not the table, so only exact text not
			// already in Cache.SummaryList is inserted.
			var summary = Cache.SummaryList.Find(c => c.Name == desc);
			//没有则添加到摘要表备查
			if (summary == null)
			{
				summary = new SummaryInfo();
				summary.Name = desc;
				this.Insert(summary, cmd);

				Cache.Add(summary);//添加到摘要表之后必须修改缓存
				// Sent only after the cache already holds the new entry, so receivers that read
				// Cache.SummaryList see it.
				MControl.RefreshAll(this, new SummaryAddMessage(summary));
			}
		}

		/// <summary>
		/// 添加帐套期初余额的默认凭证(DateTime应该与Journal表数据完全一致)
		/// </summary>
		public void Add(JournalInfo journal, DbCommand cmd = null)
		{
			// Creates the opening-balance record at midnight of the journal's start day, with
			// TMoney equal to Money. Positive Money is typed Income, while zero or negative Money
			// is typed Pay. It takes Config.User's Id, so a user must be logged on.
			TellerInfo teller = new TellerInfo();
			teller.JournalId = journal.Id;
			teller.DateTime = journal.DateTime.Date;
			teller.Desc = "期初余额";
			teller.UserId = Config.User.Id;
			teller.Money = journal.Money;
			teller.TMoney = journal.Money;
			if (teller.Money > 0)
			{
				teller.TellerType = TellerType.Income;
			}
			else
			{
				teller.TellerType = TellerType.Pay;
			}
			this.Insert(teller, cmd);

			Cache.Add(teller);
		}

		/// <summary>
		/// 修改帐套期初余额的默认凭证(DateTime应该与Journal表数据完全一致)
		/// </summary>
		public void Update(JournalInfo journal)
		{
			DbCommand cmd = null;
			try
			{
				cmd = TransStart();
				// Covers every record from the journal's start day up to the next journal's start.
				string filter = AllTeller(journal, cmd);
				filter = string.Format("{0} order by DateTime", filter);
				var list = this.Find<TellerInfo>(filter, cmd);
				// The opening-balance record is found by JournalId. It is removed from the list so
				// that only the other records are renumbered and rebalanced below.
				TellerInfo teller = list.FirstOrDefault(c => c.JournalId == journal.Id);
				if (teller != null)
				{
					teller.Money = journal.Money;
					teller.TMoney = journal.Money;
					if (teller.Money > 0)
					{
						teller.TellerType = TellerType.Income;
					}
					else
					{
						teller.TellerType = TellerType.Pay;
					}
					Update(teller, cmd, "Money", "TMoney", "TellerType");
					Cache.Update(teller);

					list.Remove(teller);
				}
				else//没有搜索到直接创建
				{
					Add(journal, cmd);
				}

				//计算后续切片的总额，并修改所有后续切片的余额
				double money = journal.Money;
				// Numbering restarts at 1 after the opening record, and balances build from the
				// journal's Money. Example: opening 1000 with records -200 and 50 gives numbers 1
				// and 2 with balances 800 and 850.
				journal.Index = 0;
				for (int i = 0; i < list.Count; i++)
				{
					money += list[i].Money;
					list[i].TellerId = ++journal.Index;
					list[i].TMoney = money;
					Cache.Update(list[i]);
				}
				//批量更新
				Update(journal, cmd, "Index");
				Update(list, cmd, "TMoney", "TellerId");

				TransCommit(cmd);
			}
			catch (Exception err)
			{
				DataBase.log.Error(err);
				TransError(cmd, err);
				throw new Exception(string.Empty, err);
			}
			finally
			{
				CommandEnd(cmd);
			}
		}

		/// <summary>
		/// 删除帐套期间内的所有凭证
		/// </summary>
		public void Delete(JournalInfo journal)
		{
			DbCommand cmd = null;
			try
			{
				cmd = TransStart();
				// Deletes every teller row from the journal's start day up to the next journal's
				// start, which includes its opening-balance record.
				string filter = AllTeller(journal, cmd);
				this.Delete<TellerInfo>(filter, cmd);

				TransCommit(cmd);
			}
			catch (Exception err)
			{
				DataBase.log.Error(err);
				TransError(cmd, err);
				throw new Exception(string.Empty, err);
			}
			finally
			{
				CommandEnd(cmd);
			}
		}

		/// <summary>
		/// Returns a WHERE fragment, not rows: on or after the journal's start day and, if a later
		/// journal exists, before that journal's start day. Example: with journals on 1 Jan and 1
		/// Mar, the first covers 1 Jan 00:00 to before 1 Mar 00:00.
		/// </summary>
		private string AllTeller(JournalInfo journal, DbCommand cmd)
		{
			//获取下一期记账本
			string filter = string.Format("DateTime >= '{0:yyyy-MM-dd 00:00:00}'", journal.DateTime.AddDays(1));
			var list = this.Find<JournalInfo>(filter, cmd);
			if (list.Count > 0)
			{
				filter = string.Format("DateTime < '{0:yyyy-MM-dd 00:00:00}'", list[0].DateTime);
			}
			else
			{
				filter = "1=1";//没有下一期记账本则不限制结束日期
			}
			filter = string.Format("{0} and DateTime >= '{1:yyyy-MM-dd 00:00:00}'", filter, journal.DateTime);
			return filter;
		}

		/// <summary>
		/// Inserts a setting when no Admins row has this Name; otherwise it overwrites the Value of
		/// the first match.
		/// </summary>
		public void Update(string name, string value)
		{
			DbCommand cmd = null;
			try
			{
				cmd = TransStart();
				string where = string.Format("Name = '{0}'", Escape(name));
				var list = this.Find<AdminBaseInfo>(where, cmd);
				if (list.Count == 0)
				{
					var admin = new AdminBaseInfo() { Name = name, Value = value };
					this.Insert(admin, cmd);
				}
				else
				{
					list[0].Value = value;
					this.Update(list[0], cmd);
				}

				TransCommit(cmd);
			}
			catch (Exception err)
			{
				DataBase.log.Error(err);
				TransError(cmd, err);
				throw new Exception(string.Empty, err);
			}
			finally
			{
				CommandEnd(cmd);
			}
		}

		/// <summary>
		/// 将密码进行MD5加密验证登录用户
		/// </summary>
		public UserInfo ToLogon(string name, string pad)
		{
			// Appends the fixed suffix before hashing, so the plain password is compared in the
			// stored form.
			return this.Logon(name, EncryptHelper.EncryptMD5(pad + "Journal"));
		}

		/// <summary>
		/// 验证登录用户
		/// </summary>
		public UserInfo Logon(string name, string pad)
		{
			// Expects an already-hashed password. If no row matches, or the first match has Status
			// false, it throws. Otherwise it saves LastDate as now and returns the first match.
			string where = @"Name='{0}' and Pad='{1}'";
			where = string.Format(where, Escape(name), Escape(pad));
			var rs = this.Find<UserInfo>(where);
			if (rs.Count == 0)
			{
				throw new Exception("用户名或密码错误");
			}
			else if (!rs[0].Status)
			{
				throw new Exception("用户已停用");
			}

			//更新用户登录时间
			rs[0].LastDate = DateTime.Now;
			this.Update(rs[0], "LastDate");

			return rs[0];
		}

		/// <summary>
		/// Checks in order that a user is logged on, that the two new passwords agree and that the
		/// old password hashes to the stored Pad. Only then is Config.User's Pad changed in place
		/// and saved.
		/// </summary>
		public void UpdatePad(string pad, string newPad, string newPad2)
		{
			if (Config.User == null)
			{
				throw new Exception("用户尚未登陆");
			}
			if (newPad != newPad2)
			{
				throw new Exception("两次输入密码不一致");
			}
			if (Config.User.Pad != EncryptHelper.EncryptMD5(pad + "Journal"))
			{
				throw new Exception("用户密码错误");
			}
			Config.User.Pad = EncryptHelper.EncryptMD5(newPad + "Journal");
			this.Update(Config.User, "Pad");
		}
		#endregion
	}
}

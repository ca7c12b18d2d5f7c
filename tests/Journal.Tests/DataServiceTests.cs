/*
 * Exercises DataService, Cache and the entity types against a fresh Journal.db next to the test
 * assembly. Open deletes the file so the DataService constructor builds and seeds a new database;
 * Start then loads the cache and logs on as admin, as Main does. NewJournal and NewTeller follow
 * the same Insert, Cache.Add, service.Add order as the commands. Saved reduces the stored vouchers
 * to (number, balance) pairs in date order, which most assertions compare against worked balances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Paway.Forms;
using Xunit;

// 测试共用Journal.db与静态的Cache，不可并行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Journal.Tests
{
    public class DataServiceTests
    {
        /// <summary>
        /// 删除测试程序旁的Journal.db，打开新库
        /// </summary>
        internal static DataService Open()
        {
            // File.Delete does not throw when the file is absent, so the first test run also
            // works.
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DataService.dbName));
            return new DataService();
        }

        /// <summary>
        /// 如启动程序：新库、加载缓冲池、admin登陆
        /// </summary>
        private static DataService Start()
        {
            var service = Open();
            Program.Load(service);
            // admin/admin is the login seeded into a new database.
            Config.User = service.ToLogon("admin", "admin");
            return service;
        }

        private static DateTime Date(string text)
        {
            // Unlike Program.Date, this accepts forms such as "2026-01-02 10:00".
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// With opening false, service.Add is skipped, so the set starts without an opening
        /// voucher; a later test relies on this.
        /// </summary>
        private static JournalInfo NewJournal(DataService service, string date, double money, bool opening = true)
        {
            var journal = new JournalInfo { Name = date, DateTime = Date(date), Money = money };
            service.Insert(journal);
            Cache.Add(journal);
            if (opening)
            {
                service.Add(journal);
            }
            return journal;
        }

        private static TellerInfo NewTeller(DataService service, string time, double money, string desc = "收款", int number = 0)
        {
            var teller = new TellerInfo { DateTime = Date(time), Desc = desc, Money = money, UserId = Config.User.Id };
            if (number > 0)
            {
                // Mirrors the sixth word of the teller command: a positive number sets AutoId so
                // the service keeps it.
                Config.AutoId = true;
                teller.TellerId = number;
            }
            service.Insert(teller);
            Cache.Add(teller);
            service.Add(teller);
            return teller;
        }

        /// <summary>
        /// 库中凭证的(凭证号, 余额)，按日期
        /// </summary>
        private static List<(int, double)> Saved(DataService service)
        {
            return service.Find<TellerInfo>("1=1 order by DateTime").ConvertAll(c => (c.TellerId, c.TMoney));
        }

        /// <summary>
        /// The MControl constructor registers every instance in a static list, so RefreshAll
        /// reaches this listener. The cast assumes every notification is an MControlInfo.
        /// </summary>
        private class Listener : MControl
        {
            public readonly List<MControlInfo> Messages = new List<MControlInfo>();

            public override void Refresh(object sender, EventArgs e)
            {
                Messages.Add((MControlInfo)e);
            }
        }

        [Fact]
        public void NewDatabaseSeedsTwoUsersOnce()
        {
            var service = Open();
            // A new database holds exactly admin and 出纳员. A wrong password is refused with the
            // same message an unknown user name would need.
            Assert.Equal(new[] { "admin", "出纳员" }, service.Find<UserInfo>("1=1 order by Id").ConvertAll(c => c.Name));
            Assert.Equal("admin", service.ToLogon("admin", "admin").Name);
            Assert.Equal("用户名或密码错误", Assert.Throws<Exception>(() => service.ToLogon("admin", "123")).Message);

            // A second DataService over the existing file must not seed again, so the count stays
            // 2.
            service = new DataService();
            Assert.Equal(2, service.Find<UserInfo>("1=1").Count);
            Assert.Equal("出纳员", service.ToLogon("出纳员", "123").Name);
        }

        [Fact]
        public void LogonStampsLastDateAndRefusesStoppedUser()
        {
            var service = Start();
            // Logon stamps LastDate, checked here as within a minute of now.
            Assert.True(DateTime.Now - service.Find<UserInfo>("Name = 'admin'")[0].LastDate < TimeSpan.FromMinutes(1));

            // The password is stored as the MD5 of the typed password followed by "Journal", so
            // logging on with "1" reaches the stopped-user check.
            service.Insert(new UserInfo { Name = "停用", Pad = Paway.Helper.EncryptHelper.EncryptMD5("1Journal"), Status = false });
            Assert.Equal("用户已停用", Assert.Throws<Exception>(() => service.ToLogon("停用", "1")).Message);
        }

        [Fact]
        public void UpdatePadChecksAndChangesPassword()
        {
            var service = Open();
            // With no current user, UpdatePad refuses before checking anything else.
            Config.User = null;
            Assert.Equal("用户尚未登陆", Assert.Throws<Exception>(() => service.UpdatePad("admin", "a", "a")).Message);
            Config.User = service.ToLogon("admin", "admin");
            Assert.Equal("两次输入密码不一致", Assert.Throws<Exception>(() => service.UpdatePad("admin", "a", "b")).Message);
            Assert.Equal("用户密码错误", Assert.Throws<Exception>(() => service.UpdatePad("x", "a", "a")).Message);

            service.UpdatePad("admin", "新", "新");
            Assert.Equal("admin", service.ToLogon("admin", "新").Name);
            Assert.Throws<Exception>(() => service.ToLogon("admin", "admin"));
        }

        [Fact]
        public void SettingSameNameTwiceKeepsOneRow()
        {
            var service = Open();
            // The second save replaces the first instead of adding a row.
            service.Update("打印", "是");
            service.Update("打印", "否");
            var list = service.Find<AdminBaseInfo>("Name = '打印'");
            Assert.Equal("否", Assert.Single(list).Value);
        }

        [Fact]
        public void OpeningVoucherFollowsBalanceSign()
        {
            var service = Start();
            var journal = NewJournal(service, "2026-01-01", 1000);
            NewJournal(service, "2026-02-01", -200);

            var list = service.Find<TellerInfo>("1=1 order by DateTime");
            Assert.Equal(new[] { "期初余额", "期初余额" }, list.ConvertAll(c => c.Desc));
            // A balance of 1000 gives Income and -200 gives Pay; each opening voucher's balance
            // equals its set's balance.
            Assert.Equal(new[] { TellerType.Income, TellerType.Pay }, list.ConvertAll(c => c.TellerType));
            Assert.Equal(new[] { 1000.0, -200 }, list.ConvertAll(c => c.TMoney));
            Assert.Equal(journal.Id, list[0].JournalId);
            Assert.Equal(2, Cache.TellerList.Count);
        }

        [Fact]
        public void VouchersAreNumberedAndRebalanced()
        {
            var service = Start();
            NewJournal(service, "2026-01-01", 100);
            var first = NewTeller(service, "2026-01-02 10:00", 50);
            NewTeller(service, "2026-01-03 10:00", -30);
            NewTeller(service, "2026-01-04 10:00", 20);
            // Number 0 is the opening voucher: 100, then +50 = 150, -30 = 120, +20 = 140.
            Assert.Equal(new[] { (0, 100.0), (1, 150), (2, 120), (3, 140) }, Saved(service));

            // Dated before the first voucher, it takes number 1 with 100 + 10 = 110. The later
            // vouchers move to numbers 2 to 4 with balances 160, 130, 150.
            var early = NewTeller(service, "2026-01-01 12:00", 10);
            Assert.Equal((1, 110.0), (early.TellerId, early.TMoney));
            Assert.Equal(new[] { (0, 100.0), (1, 110), (2, 160), (3, 130), (4, 150) }, Saved(service));
            var pooled = Cache.TellerList.Find(c => c.Id == first.Id);
            // The cached object is updated as well, not just the database row; the set's Index
            // ends at the highest number, 4.
            Assert.Equal((2, 160.0), (pooled.TellerId, pooled.TMoney));
            Assert.Equal(4, Cache.JournalList[0].Index);
        }

        [Fact]
        public void LaterSetStartsFromItsOpeningBalance()
        {
            var service = Start();
            NewJournal(service, "2026-01-01", 100);
            NewTeller(service, "2026-01-05 10:00", 50);
            NewJournal(service, "2026-02-01", 500);
            var later = NewTeller(service, "2026-02-03 10:00", 5);
            // The February set restarts at number 0 from its own 500, so +5 gives number 1 with
            // 505.
            Assert.Equal((1, 505.0), (later.TellerId, later.TMoney));

            // A late January voucher becomes January number 2 with 150 + 7 = 157 and leaves
            // February's balances unchanged.
            NewTeller(service, "2026-01-10 10:00", 7);
            Assert.Equal(new[] { (0, 100.0), (1, 150), (2, 157), (0, 500), (1, 505) }, Saved(service));
        }

        [Fact]
        public void AutoIdKeepsGivenNumberOnce()
        {
            var service = Start();
            NewJournal(service, "2026-01-01", 100);
            var given = NewTeller(service, "2026-01-02 10:00", 1, number: 7);
            Assert.Equal(7, given.TellerId);
            // AutoId is reset once the given number 7 has been used, and numbering resumes at 8.
            Assert.False(Config.AutoId);
            Assert.Equal(8, NewTeller(service, "2026-01-03 10:00", 1).TellerId);
        }

        [Fact]
        public void NewSummaryIsFiledOnceAndAnnounced()
        {
            var service = Start();
            // Created before the vouchers so that it receives their notifications.
            var listener = new Listener();
            NewJournal(service, "2026-01-01", 100);
            NewTeller(service, "2026-01-02 10:00", 1, "备用金");
            NewTeller(service, "2026-01-03 10:00", 1, "备用金");

            Assert.Equal("备用金", Assert.Single(service.Find<SummaryInfo>("1=1")).Name);
            Assert.Single(Cache.SummaryList);
            // Using the same description twice files one summary, and its SummaryAdd message is
            // the only one the listener receives.
            var message = Assert.IsType<SummaryAddMessage>(Assert.Single(listener.Messages));
            Assert.Equal(MControlType.SummaryAdd, message.MControlType);
            Assert.Equal("备用金", message.Info.Name);
        }

        [Fact]
        public void VoucherBeforeEverySetFails()
        {
            var service = Start();
            NewJournal(service, "2026-01-01", 100);
            // The refused voucher must leave AutoId false, as no number was given.
            Assert.Throws<Exception>(() => NewTeller(service, "2025-12-31 10:00", 1));
            Assert.False(Config.AutoId);
        }

        [Fact]
        public void ChangingAmountMovesLaterBalances()
        {
            var service = Start();
            var journal = NewJournal(service, "2026-01-01", 100);
            var first = NewTeller(service, "2026-01-02 10:00", 50);
            NewTeller(service, "2026-01-03 10:00", 20);

            service.Update(first, 80);
            // Changing 50 to 80 gives 100 + 80 = 180, then 180 + 20 = 200.
            Assert.Equal(new[] { (0, 100.0), (1, 180), (2, 200) }, Saved(service));
            Assert.Equal(80, service.Find<TellerInfo>("Id = " + first.Id)[0].Money);

            // Changing the opening voucher to 300 moves every balance by 200 and also sets the
            // set's Money, both cached and stored.
            service.Update(Cache.TellerList.Find(c => c.JournalId == journal.Id), 300);
            Assert.Equal(new[] { (0, 300.0), (1, 380), (2, 400) }, Saved(service));
            Assert.Equal(300, journal.Money);
            Assert.Equal(300, service.Find<JournalInfo>("1=1")[0].Money);
        }

        [Fact]
        public void NewOpeningBalanceShiftsLaterBalances()
        {
            var service = Start();
            var journal = NewJournal(service, "2026-01-01", 100);
            NewTeller(service, "2026-01-02 10:00", 50);
            NewTeller(service, "2026-01-03 10:00", 1, number: 7);
            journal.Money = -40;
            service.Update(journal);
            // The opening voucher becomes Pay at -40, then -40 + 50 = 10 and 10 + 1 = 11. The
            // voucher given number 7 ends up as number 2.
            Assert.Equal(new[] { (0, -40.0), (1, 10), (2, 11) }, Saved(service));
            Assert.Equal(TellerType.Pay, service.Find<TellerInfo>("1=1 order by DateTime")[0].TellerType);

            var bare = NewJournal(service, "2026-02-01", 0, opening: false);
            NewTeller(service, "2026-02-02 10:00", 5);
            bare.Money = 60;
            // For a set with no opening voucher, Update creates one linked by JournalId, so the +5
            // voucher reads 60 + 5 = 65.
            service.Update(bare);
            Assert.Equal(new[] { (0, -40.0), (1, 10), (2, 11), (0, 60), (1, 65) }, Saved(service));
            Assert.Equal(bare.Id, service.Find<TellerInfo>("Desc = '期初余额' order by DateTime")[1].JournalId);
        }

        [Fact]
        public void ClearRemovesOnlyThatSet()
        {
            var service = Start();
            var journal = NewJournal(service, "2026-01-01", 100);
            NewTeller(service, "2026-01-02 10:00", 50);
            NewJournal(service, "2026-02-01", 500);
            NewTeller(service, "2026-02-02 10:00", 5);

            service.Delete(journal);
            // Only the February opening voucher and its +5 voucher remain.
            Assert.Equal(new[] { (0, 500.0), (1, 505) }, Saved(service));
        }

        [Fact]
        public void CacheFindsUsersAndTheSetInForce()
        {
            var service = Start();
            var january = NewJournal(service, "2026-01-01", 100);
            var february = NewJournal(service, "2026-02-01", 100);
            // JFind returns the cached instance of the latest set starting on or before the date,
            // and null before the first set.
            Assert.Same(january, Cache.JFind(Date("2026-01-31 23:59")));
            Assert.Same(february, Cache.JFind(Date("2026-03-01")));
            Assert.Null(Cache.JFind(Date("2025-12-31")));

            Assert.Equal("出纳员", Cache.Find("出纳员").Name);
            Assert.Equal("admin", Cache.Find(Config.User.Id).Name);
            // UserName on a new voucher comes from the logged-on user.
            Assert.Equal("admin", NewTeller(service, "2026-01-02 10:00", 1).UserName);
        }

        [Fact]
        public void ReportRowsReadTheirTotalsOrTheSign()
        {
            // The TotalType constructor takes Desc from the Description text and reads Income and
            // Pay from the temp fields rather than from Money.
            var total = new TellerInfo(TotalType.Month) { IncomeTemp = 5, PayTemp = 6, Money = 9 };
            Assert.Equal("本月合计", total.Desc);
            Assert.Equal((5.0, 6.0), (total.Income, total.Pay));

            // A negative amount shows as Pay 3 with Income 0. The Cash type is named 付, and a
            // set's Moneys shows the absolute value.
            var pay = new TellerInfo { Money = -3, TellerType = TellerType.Cash };
            Assert.Equal((0.0, 3.0, "付"), (pay.Income, pay.Pay, pay.TellerName));
            var journal = new JournalInfo { Money = -4 };
            Assert.Equal((0.0, 4.0, "4"), (journal.Income, journal.Pay, journal.Moneys));
        }
    }
}

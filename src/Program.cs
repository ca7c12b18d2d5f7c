/*
 * Runs the journal as a console program. It needs a user name and a password as arguments, fills
 * the in-memory Cache from the database, logs on, then reads one command per line until input ends
 * or a line reads exit. Run dispatches each line by its first word. Commands that create data
 * first write the row with service.Insert, then put the object into Cache, then call service.Add.
 * An error in one line is printed and does not stop the loop.
 */
using System;
using System.Globalization;

namespace Journal
{
    /// <summary>
    /// 启动：Journal 用户名 密码，之后每行一条命令
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed for an unknown or empty command, and when a command has too few words.
        /// </summary>
        private const string Help = @"命令：
  journal 名称 yyyy-MM-dd 期初余额 [单位名称]   新建帐套
  teller 日期 摘要 金额 [附件数] [凭证号]       带入凭证（金额>0为收，否则为付；日期可为yyyy-MM-ddTHH:mm:ss）
  money 凭证Id 金额                             修改凭证金额
  opening 帐套Id 期初余额                       修改帐套期初余额
  clear 帐套Id                                  删除帐套期间内的所有凭证
  pad 原密码 新密码 确认密码                    修改密码
  set 名称 值                                   保存配置
  list                                          凭证列表
  exit                                          退出";

        /// <summary>
        /// Returns 1 when arguments are missing or logon fails, and 0 once input ends or exit is
        /// read.
        /// </summary>
        public static int Main(string[] args)
        {
            Console.WriteLine(Config.Text);
            if (args.Length < 2)
            {
                Console.WriteLine("用法：Journal 用户名 密码");
                return 1;
            }
            var service = new DataService();
            // The cache is filled before logon, so later commands can look up sets and vouchers in
            // memory.
            Load(service);
            try
            {
                Config.User = service.ToLogon(args[0], args[1]);
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
                return 1;
            }
            string line;
            // Ends on end of input, where ReadLine gives null, or on a trimmed line equal to exit;
            // exit itself never reaches Run.
            while ((line = Console.ReadLine()) != null && line.Trim() != "exit")
            {
                try
                {
                    // Runs of spaces are dropped, but each word still fills the next argument. A
                    // description therefore cannot contain a space: "teller 2026-01-02 收 款 50"
                    // parses "款" as the amount and fails.
                    Run(service, line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                }
                catch (IndexOutOfRangeException)
                {
                    // A command missing a required word indexes past the array, so the help is
                    // shown instead of an error.
                    Console.WriteLine(Help);
                }
                catch (Exception err)
                {
                    // When an exception wraps another, the inner message is shown, since that is
                    // the one that names the cause.
                    Console.WriteLine((err.InnerException ?? err).Message);
                }
            }
            return 0;
        }

        /// <summary>
        /// 从数据库加载缓冲池
        /// </summary>
        public static void Load(DataService service)
        {
            // Each FindInfo Name is printed as a progress line; the program test expects
            // "正在加载...用户" for the first one.
            Console.WriteLine(new FindInfo("用户").Name);
            // Clearing first means a repeated Load, as the tests do against the static cache, does
            // not duplicate entries.
            Cache.UserList.Clear();
            // "1=1" as the condition selects every row.
            service.Find<UserInfo>("1=1").ForEach(Cache.Add);
            Console.WriteLine(new FindInfo("帐套").Name);
            Cache.JournalList.Clear();
            service.Find<JournalInfo>("1=1").ForEach(Cache.Add);
            Console.WriteLine(new FindInfo("凭证").Name);
            Cache.TellerList.Clear();
            service.Find<TellerInfo>("1=1").ForEach(Cache.Add);
            Console.WriteLine(new FindInfo("摘要").Name);
            Cache.SummaryList.Clear();
            service.Find<SummaryInfo>("1=1").ForEach(Cache.Add);
        }

        private static void Run(DataService service, string[] words)
        {
            // A blank line gives no words, so it falls through to the help text.
            switch (words.Length == 0 ? string.Empty : words[0])
            {
                case "journal":
                    // double.Parse uses the current culture, while the date must match one of the
                    // two exact formats in Date.
                    var journal = new JournalInfo { Name = words[1], DateTime = Date(words[2]), Money = double.Parse(words[3]) };
                    journal.Company = words.Length > 4 ? words[4] : null;
                    // Insert comes first so the set has its Id before it is cached. service.Add
                    // then files its opening voucher; the tests expect its description to be 期初余额
                    // and its type to follow the sign of the balance.
                    service.Insert(journal);
                    Cache.Add(journal);
                    service.Add(journal);
                    Console.WriteLine("帐套 {0}", journal.Id);
                    break;
                case "teller":
                    // A date without a time gets the current time of day in whole seconds. For
                    // example, 2026-01-02 entered at 14:05:09.7 becomes 2026-01-02 14:05:09, so
                    // vouchers entered on one day sort by entry time.
                    var date = words[1].Contains('T') ? Date(words[1]) : Date(words[1]).Add(TimeSpan.FromSeconds((int)DateTime.Now.TimeOfDay.TotalSeconds));
                    // JFind gives null when no set covers the date, and the voucher is refused
                    // before anything is written.
                    if (Cache.JFind(date) == null)
                    {
                        throw new Exception("该日期没有帐套");
                    }
                    var teller = new TellerInfo { DateTime = date, Desc = words[2], Money = double.Parse(words[3]), UserId = Config.User.Id };
                    // A zero amount counts as Pay; this command never produces Cash.
                    teller.TellerType = teller.Money > 0 ? TellerType.Income : TellerType.Pay;
                    teller.AttachNum = words.Length > 4 ? int.Parse(words[4]) : 0;
                    if (words.Length > 5)
                    {
                        // Setting AutoId makes the service keep the given number. The tests show
                        // it is reset afterwards, and the next voucher continues from that number,
                        // so 7 is followed by 8.
                        Config.AutoId = true;
                        teller.TellerId = int.Parse(words[5]);
                    }
                    service.Insert(teller);
                    Cache.Add(teller);
                    service.Add(teller);
                    // TellerId and TMoney are filled in by the service. In the program test, Id 2
                    // follows the set's opening voucher at Id 1, and the balance is 100 + 50 =
                    // 150.
                    Console.WriteLine("凭证 {0} 凭证号 {1} 余额 {2}", teller.Id, teller.TellerId, teller.TMoney);
                    break;
                case "money":
                    // Looks only in the cache. long.Parse runs once per cached voucher, so an
                    // empty cache gives null without parsing.
                    teller = Cache.TellerList.Find(c => c.Id == long.Parse(words[1]));
                    if (teller == null)
                    {
                        throw new Exception("没有该凭证");
                    }
                    // The tests show the new amount is saved and this and all later balances are
                    // recomputed. For example, "money 2 80" turns 150 into 100 + 80 = 180.
                    service.Update(teller, double.Parse(words[2]));
                    Console.WriteLine("凭证 {0} 余额 {1}", teller.Id, teller.TMoney);
                    break;
                case "opening":
                    journal = FindJournal(words[1]);
                    journal.Money = double.Parse(words[2]);
                    // Only the Money column is written here. The following Update(journal) then
                    // rewrites the opening voucher and shifts later balances; the tests show it
                    // creates the opening voucher when the set has none.
                    service.Update(journal, "Money");
                    service.Update(journal);
                    Console.WriteLine("帐套 {0} 期初余额 {1}", journal.Id, journal.Money);
                    break;
                case "clear":
                    journal = FindJournal(words[1]);
                    // The tests show this removes the set's vouchers from the database, opening
                    // voucher included, and leaves other sets' vouchers untouched.
                    service.Delete(journal);
                    // A voucher is dropped from the cache when JFind maps its date to this same
                    // set instance. The set itself stays in Cache.JournalList.
                    Cache.TellerList.RemoveAll(c => Cache.JFind(c.DateTime) == journal);
                    Console.WriteLine("帐套 {0} 已清空", journal.Id);
                    break;
                case "pad":
                    // The arguments are the old password, the new one and its confirmation; the
                    // tests cover the not-logged-on, mismatch and wrong-old-password messages.
                    service.UpdatePad(words[1], words[2], words[3]);
                    Console.WriteLine("密码已修改");
                    break;
                case "set":
                    // The tests show that saving the same name twice keeps one row holding the
                    // latest value.
                    service.Update(words[1], words[2]);
                    Console.WriteLine("已保存");
                    break;
                case "list":
                    Console.WriteLine("日期\t凭证字\t凭证号\t摘要\t借方金额\t贷方金额\t余额\t经手人");
                    // Reads from the database, not the cache, ordered by DateTime so each balance
                    // follows the one before it.
                    foreach (var item in service.Find<TellerInfo>("1=1 order by DateTime"))
                    {
                        Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}", item.DateTime, item.TellerName, item.TellerId,
                            item.Desc, item.Income, item.Pay, item.TMoney, item.UserName);
                    }
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }

        private static DateTime Date(string text)
        {
            // Only these two forms are accepted, in the invariant culture; "2026-01-02 10:00",
            // with a space, throws a FormatException, and its message is printed.
            return DateTime.ParseExact(text, new[] { "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        private static JournalInfo FindJournal(string id)
        {
            // long.Parse runs once per cached set; a missing id throws with the message 没有该帐套.
            var journal = Cache.JournalList.Find(c => c.Id == long.Parse(id));
            if (journal == null)
            {
                throw new Exception("没有该帐套");
            }
            return journal;
        }
    }
}

/*
 * Holds in-memory lists of users, teller records, journals and summaries, shared by all callers
 * through static members. Each list is created the first time it is read. Add, Update and Delete
 * each take that list's own lock object. DataService writes to the database first and then mirrors
 * the change here, so these lists stand in for table contents during a session. JFind picks the
 * journal in effect for a date, and DataService uses that journal to anchor its balance and
 * numbering recalculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Journal
{
    /// <summary>
    /// 数据缓冲池
    /// </summary>
    public class Cache
    {
        private static List<UserInfo> _uList;

        /// <summary>
        /// Created empty on first read, and the same instance is returned after that; the Teller,
        /// Journal and Summary lists below follow the same pattern.
        /// </summary>
        public static List<UserInfo> UserList
        {
            get
            {
                if (_uList == null)
                {
                    _uList = new List<UserInfo>();
                }
                return _uList;
            }
        }

        /// <summary>
        /// Guards UserList changes in Add and Delete. Each list has a separate lock, so a change to
        /// one list never waits on another list's lock.
        /// </summary>
        private static object ULock = new object();

        public static void Add(UserInfo info)
        {
            lock (ULock)
            {
                UserList.Add(info);
            }
        }

        /// <summary>
        /// Matches by Id rather than by reference, so a different object with the same Id removes
        /// the cached entry. When nothing matches, the list is left unchanged.
        /// </summary>
        public static void Delete(UserInfo info)
        {
            lock (ULock)
            {
                var u = UserList.Find(c => c.Id == info.Id);
                if (u != null)
                {
                    UserList.Remove(u);
                }
            }
        }

        public static UserInfo Find(long id)
        {
            return UserList.Find(c => c.Id == id);
        }

        /// <summary>
        /// Returns the first user whose Name equals the argument under ordinal, case-sensitive
        /// string equality, or null when there is none.
        /// </summary>
        public static UserInfo Find(string name)
        {
            return UserList.Find(c => c.Name == name);
        }

        /// <summary>
        /// Gives an empty string instead of null when the Id is not cached, so TellerInfo.UserName
        /// always has a displayable value.
        /// </summary>
        public static string Name(long id)
        {
            var u = UserList.Find(c => c.Id == id);
            if (u != null)
            {
                return u.Name;
            }
            return string.Empty;
        }

        private static List<TellerInfo> _tList;

        public static List<TellerInfo> TellerList
        {
            get
            {
                if (_tList == null)
                {
                    _tList = new List<TellerInfo>();
                }
                return _tList;
            }
        }

        private static object TLock = new object();

        public static void Add(TellerInfo info)
        {
            lock (TLock)
            {
                TellerList.Add(info);
            }
        }

        /// <summary>
        /// Puts the new object at the index of the entry with the same Id, so list order is kept.
        /// An Id that is not in the list is ignored rather than added.
        /// </summary>
        public static void Update(TellerInfo info)
        {
            lock (TLock)
            {
                int index = TellerList.FindIndex(c => c.Id == info.Id);
                if (index != -1)
                {
                    TellerList.RemoveAt(index);
                    TellerList.Insert(index, info);
                }
            }
        }

        private static List<JournalInfo> _jList;

        public static List<JournalInfo> JournalList
        {
            get
            {
                if (_jList == null)
                {
                    _jList = new List<JournalInfo>();
                }
                return _jList;
            }
        }

        private static object JLock = new object();

        public static void Add(JournalInfo info)
        {
            lock (JLock)
            {
                JournalList.Add(info);
            }
        }

        /// <summary>
        /// Removes by Id under the journal lock, as the user Delete does.
        /// </summary>
        public static void Delete(JournalInfo info)
        {
            lock (JLock)
            {
                var journal = JournalList.Find(c => c.Id == info.Id);
                if (journal != null)
                {
                    JournalList.Remove(journal);
                }
            }
        }

        /// <summary>
        /// Picks the journal whose DateTime is the latest one falling on or before the given day.
        /// Only date parts are compared, and the descending sort on the full DateTime breaks
        /// same-day ties. Example: with journals on 1 Jan and 1 Mar, 15 Feb gives the 1 Jan
        /// journal, and any date before 1 Jan gives null.
        /// </summary>
        public static JournalInfo JFind(DateTime date)
        {
            var list = JournalList.FindAll(c => c.DateTime.Date <= date.Date);
            if (list.Count == 0)
            {
                return null;
            }
            list = list.OrderByDescending(c => c.DateTime).ToList();
            return list[0];
        }

        private static List<SummaryInfo> _sList;

        public static List<SummaryInfo> SummaryList
        {
            get
            {
                if (_sList == null)
                {
                    _sList = new List<SummaryInfo>();
                }
                return _sList;
            }
        }

        private static object SLock = new object();

        public static void Add(SummaryInfo info)
        {
            lock (SLock)
            {
                SummaryList.Add(info);
            }
        }

        public static void Delete(SummaryInfo info)
        {
            lock (SLock)
            {
                var summary = SummaryList.Find(c => c.Id == info.Id);
                if (summary != null)
                {
                    SummaryList.Remove(summary);
                }
            }
        }

    }
}

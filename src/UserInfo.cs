/*
 * Maps a login account to the Users table. Pad holds the hashed password that DataService.Logon
 * matches, Status false blocks login, and LastDate is refreshed on each successful login.
 */
using System;
using Paway.Helper;

namespace Journal
{
    [Serializable()]
    [Property(Table = "Users", Key = "Id")]
    public class UserInfo : IPropertyInfo
    {
        public UserInfo()
        {
            // Because Status defaults to true, newly inserted users, including the two seeded
            // accounts, can log in straight away.
            Status = true;
            CreateDate = DateTime.Now;
        }

        ///<summary>
        /// Id
        ///</summary>
        [Property(Show = false)]
        public long Id { set; get; }

        ///<summary>
        /// 用户名
        ///</summary>
        [Property(Text = "用户名")]
        public string Name { set; get; }

        ///<summary>
        /// 密码
        ///</summary>
        [Property(Show = false)]
        public string Pad { set; get; }

        ///<summary>
        /// 是否可以登陆
        ///</summary>
        [Property(Show = false)]
        public bool Status { set; get; }

        ///<summary>
        /// 是否管理员
        ///</summary>
        [Property(Show = false)]
        public bool IsAdmin { set; get; }

        ///<summary>
        /// 储蓄余额
        ///</summary>
        [Property(Show = false)]
        public double Money { set; get; }

        ///<summary>
        /// 最后一次登陆时间
        ///</summary>
        [Property(Text = "最后登陆")]
        public DateTime LastDate { set; get; }

        ///<summary>
        /// CreateDate
        ///</summary>
        [Property(Show = false)]
        public DateTime CreateDate { set; get; }
    }
}

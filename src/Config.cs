using System;
using System.Drawing;
using Paway.Helper;

namespace Journal
{
    /// <summary>
    /// 系统配置
    /// </summary>
    public class Config
    {
        /// <summary>
        /// 当前用户信息
        /// </summary>
        public static UserInfo User { set; get; }

        /// <summary>
        /// 软件名称
        /// </summary>
        public const String Text = "青木现金日记账管理系统";

        /// <summary>
        /// 数据库管理信息
        /// </summary>
        public static AdminInfo Admin { set; get; }

        /// <summary>
        /// 消息及错误公告文件保存地址
        /// </summary>
        public const string Suffix = "Journal";

        /// <summary>
        /// 是否开启自动编号
        /// </summary>
        public static bool AutoId { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public static string MacId { get; set; }

        /// <summary>
        /// 开启监听
        /// </summary>
        public static bool IListener { set; get; }

        /// <summary>
        /// 打印偏移，纸张剩余区边距(以bin为单位,1/100英尺,匹配当前纸张大小)
        /// </summary>
        public static Rectangle PrintArea = new Rectangle(42, 12, 760, 420);

        /// <summary>
        /// 打印边界(Pager == Jig,非Pager == A4)
        /// </summary>
        public const int PrintMargin = 43;

        /// <summary>
        /// Process-wide static field; it is false until something sets it.
        /// </summary>
        public static bool IPrinting;
    }
}

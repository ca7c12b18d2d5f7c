/*
 * Defines the messages passed through MControl to refresh or drive screens. MControlInfo holds a
 * success flag, a text and an MControlType tag. Each subclass sets that tag in its constructors
 * and may add a payload, so receivers can switch on MControlType and cast to the matching class.
 * DataService sends a SummaryAddMessage after storing a new summary.
 */
using System;
using System.Collections.Generic;

namespace Journal
{
    public class MControlInfo : EventArgs
    {
        /// <summary>
        /// 控制操作结果
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// 错误或提示信息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        public MControlType MControlType { set; get; }
    }

    /// <summary>
    /// 添加帐套的消息
    /// </summary>
    public class JournalAddMessage : MControlInfo
    {
        /// <summary>
        /// Payload for JournalAdd; the summary, user and teller messages follow the same pattern
        /// with their own record type.
        /// </summary>
        public JournalInfo Info { get; set; }

        public JournalAddMessage(JournalInfo info)
        {
            Info = info;
            MControlType = MControlType.JournalAdd;
        }
    }

    /// <summary>
    /// 添加摘要的消息
    /// </summary>
    public class SummaryAddMessage : MControlInfo
    {
        public SummaryInfo Info { get; set; }

        public SummaryAddMessage(SummaryInfo info)
        {
            Info = info;
            MControlType = MControlType.SummaryAdd;
        }
    }

    /// <summary>
    /// 添加用户的消息
    /// </summary>
    public class UserAddMessage : MControlInfo
    {
        public UserInfo Info { get; set; }

        public UserAddMessage(UserInfo info)
        {
            Info = info;
            MControlType = MControlType.UserAdd;
        }
    }

    /// <summary>
    /// 添加凭证的消息
    /// </summary>
    public class TellerAddMessage : MControlInfo
    {
        public TellerInfo Info { get; set; }

        public TellerAddMessage(TellerInfo info)
        {
            Info = info;
            MControlType = MControlType.TellerAdd;
        }
    }

    /// <summary>
    /// 退出消息
    /// </summary>
    public class ExitMessage : MControlInfo
    {
        /// <summary>
        /// Carries no payload; only the Exit tag matters.
        /// </summary>
        public ExitMessage()
        {
            MControlType = MControlType.Exit;
        }
    }

    /// <summary>
    /// 报表刷新消息
    /// </summary>
    public class ReportQueryMessage : MControlInfo
    {
        /// <summary>
        /// 刷新显示模式
        /// </summary>
        public ReportType Type { get; set; }

        /// <summary>
        /// The search text goes into the inherited Message field rather than a separate property.
        /// </summary>
        public ReportQueryMessage(ReportType type, string find)
        {
            Type = type;
            Message = find;
            MControlType = MControlType.ReportQuery;
        }

        /// <summary>
        /// Without arguments, the report is refreshed in BillIndex mode with no search text.
        /// </summary>
        public ReportQueryMessage()
        {
            Type = ReportType.BillIndex;
            MControlType = MControlType.ReportQuery;
        }
    }

    /// <summary>
    /// 报表打印消息
    /// </summary>
    public class ReportPrintMessage : MControlInfo
    {
        public ReportPrintMessage()
        {
            MControlType = MControlType.ReportPrint;
        }
    }

    public class ReportInitMessage : MControlInfo
    {
        /// <summary>
        /// Can be set only through the constructor, and the parameterless form leaves it null.
        /// </summary>
        public List<TellerInfo> List { get; private set; }

        public ReportInitMessage(List<TellerInfo> list)
        {
            List = list;
            MControlType = MControlType.ReportInit;
        }

        public ReportInitMessage()
        {
            MControlType = MControlType.ReportInit;
        }
    }

    /// <summary>
    /// 等待界面消息
    /// </summary>
    public class WaitMessage : MControlInfo
    {
        /// <summary>
        /// Result and Message come from the sender, and the tag is always Wait.
        /// </summary>
        public WaitMessage(bool result, string msg)
        {
            Result = result;
            Message = msg;
            MControlType = MControlType.Wait;
        }
    }
}

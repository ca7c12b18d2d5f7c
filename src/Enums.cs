using System.ComponentModel;

namespace Journal
{
    /// <summary>
    /// 凭证类型
    /// </summary>
    public enum TellerType
    {
        /// <summary>
        /// 收
        /// </summary>
        Income,
        /// <summary>
        /// 付
        /// </summary>
        Pay,
        /// <summary>
        /// 现金(付)
        /// </summary>
        Cash,
    }

    /// <summary>
    /// 报表合计行(Id为负)
    /// </summary>
    public enum TotalType
    {
        [Description("本日合计")]
        Day = -1,
        [Description("本月合计")]
        Month = -2,
        [Description("本年累计")]
        Year = -3,
    }

    /// <summary>
    /// 消息类型
    /// </summary>
    public enum MControlType
    {
        JournalAdd,
        SummaryAdd,
        UserAdd,
        TellerAdd,
        Exit,
        ReportQuery,
        ReportPrint,
        ReportInit,
        Wait,
    }

    /// <summary>
    /// 报表显示模式
    /// </summary>
    public enum ReportType
    {
        /// <summary>
        /// 按凭证号
        /// </summary>
        BillIndex,
    }

    /// <summary>
    /// 查询与反查数据类型
    /// </summary>
    public enum DataType
    {
        User,
        Journal,
        Teller,
        Summary,
    }
}

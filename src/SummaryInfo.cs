/*
 * Maps stored description text to the Summarys table. DataService.AddSummary adds a row the first
 * time a teller record uses a new description, and construction stamps CreateDate.
 */
using System;
using Paway.Helper;

namespace Journal
{
    [Serializable()]
    [Property(Table = "Summarys", Key = "Id")]
    public class SummaryInfo : IPropertyInfo
    {
        public SummaryInfo()
        {
            CreateDate = DateTime.Now;
        }

        [Property(Show = false)]
        public long Id { get; set; }

        ///<summary>
        /// 摘要内容
        ///</summary>
        [Property(Text = "摘要内容")]
        public string Name { set; get; }

        ///<summary>
        /// CreateDate
        ///</summary>
        [Property(Show = false)]
        public DateTime CreateDate { set; get; }
    }
}

/*
 * Maps an account set to the Journals table: its name, start date, signed opening balance, company
 * and a counter of assigned numbers. Positive Money shows as debit (Income) and negative Money as
 * credit (Pay), while Moneys shows the magnitude; these three display values are marked Select =
 * false. DataService keeps Index at the last TellerId it assigned within the journal.
 */
using System;
using Paway.Helper;

namespace Journal
{
    [Serializable()]
    [Property(Table = "Journals", Key = "Id")]
    public class JournalInfo : IPropertyInfo
    {
        public JournalInfo()
        {
            CreateDate = DateTime.Now;
        }

        [Property(Show = false)]
        public long Id { set; get; }

        [Property(Text = "帐套名称")]
        public string Name { set; get; }

        ///<summary>
        /// 启用日期
        ///</summary>
        [Property(Text = "启用日期")]
        public DateTime DateTime { set; get; }

        /// <summary>
        /// Signed opening balance, which DataService copies into the journal's opening-balance
        /// teller record.
        /// </summary>
        [Property(Show = false)]
        public double Money { set; get; }

        /// <summary>
        /// Money
        /// </summary>
        [Property(Text = "初始余额", Select = false)]
        public string Moneys
        {
            get
            {
                return Math.Abs(Money).ToString();
            }
        }

        /// <summary>
        /// 初始借方累计
        /// </summary>
        [Property(Text = "借方累计", Select = false)]
        public double Income
        {
            get
            {
                // Example: Money 300 gives Income 300 and Pay 0, while Money -300 gives Income 0,
                // Pay 300 and Moneys 300. Zero gives 0 for both.
                if (Money > 0)
                {
                    return Math.Abs(Money);
                }
                return 0;

            }
        }

        /// <summary>
        /// 初始贷方累计
        /// </summary>
        [Property(Text = "贷方累计", Select = false)]
        public double Pay
        {
            get
            {
                if (Money < 0)
                {
                    return Math.Abs(Money);
                }
                return 0;

            }
        }


        /// <summary>
        /// Comp
        /// </summary>
        [Property(Text = "单位名称")]
        public string Company { set; get; }

        /// <summary>
        /// Index
        /// </summary>
        [Property(Show = false)]
        public int Index { set; get; }

        /// <summary>
        /// CreateDate
        /// </summary>
        [Property(Show = false)]
        public DateTime CreateDate { set; get; }
    }
}

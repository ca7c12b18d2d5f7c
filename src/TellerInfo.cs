/*
 * Maps one ledger entry to the Tellers table, tied to a journal by JournalId and to a user by
 * UserId. Money is signed: positive shows as debit (Income) and negative as credit (Pay). TMoney
 * holds the running balance that DataService computes. When Id is negative, Income and Pay return
 * IncomeTemp and PayTemp instead of deriving from Money.
 */
using System;
using Paway.Helper;

namespace Journal
{
    [Serializable()]
    [Property(Table = "Tellers", Key = "Id")]
    public class TellerInfo : IPropertyInfo
    {
        public TellerInfo()
        {
            CreateDate = DateTime.Now;
        }

        /// <summary>
        /// Builds a row from a TotalType value: Id is the enum's numeric value and Desc is its text
        /// from EntityHelper. CreateDate keeps its default here, unlike the other constructor.
        /// </summary>
        public TellerInfo(TotalType type)
        {
            Id = (int)type;
            Desc = EntityHelper.GetEnumTextValue(type);
        }

        /// <summary>
        /// Id
        /// </summary>
        [Property(Show = false)]
        public long Id { get; set; }

        /// <summary>
        /// 带入的日期
        /// </summary>
        [Property(Text = "日期")]
        public DateTime DateTime { get; set; }

        [Property(Select = false, Show = false)]
        public string Name { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [Property(Show = false)]
        public TellerType TellerType { get; set; }

        /// <summary>
        /// 凭证类型
        /// </summary>
        [Property(Select = false, Text = "凭证字")]
        public string TellerName
        {
            get
            {
                // Income maps to 收 and Cash and Pay to 付; any other type shows null.
                switch (TellerType)
                {
                    case TellerType.Income:
                        return "收";
                    case TellerType.Cash:
                    case TellerType.Pay:
                        return "付";
                }
                return null;
            }
        }

        [Property(Text = "凭证号")]
        public int TellerId { get; set; }

        /// <summary>
        /// Desc
        /// </summary>
        [Property(Text = "摘要")]
        public string Desc { get; set; }

        [Property(Text = "借方金额", Select = false)]
        public double Income
        {
            get
            {
                // Example: Money -80 with Id 5 gives Income 0 and Pay 80. With Id -1, both come
                // from the Temp fields whatever Money holds.
                if (this.Id < 0)
                {
                    return IncomeTemp;
                }
                if (Money > 0)
                {
                    return Math.Abs(Money);
                }
                return 0;

            }
        }

        [Property(Text = "贷方金额", Select = false)]
        public double Pay
        {
            get
            {
                if (this.Id < 0)
                {
                    return PayTemp;
                }
                if (Money < 0)
                {
                    return Math.Abs(Money);
                }
                return 0;

            }
        }

        /// <summary>
        /// Money
        /// </summary>
        [Property(Show = false)]
        public double Money { get; set; }

        /// <summary>
        /// 余额
        /// </summary>
        [Property(Text = "余额")]
        public double TMoney { get; set; }

        /// <summary>
        /// Marked Select = false and Show = false like the three amounts below. Within this class,
        /// only IncomeTemp and PayTemp are read, by Income and Pay.
        /// </summary>
        [Property(Show = false, Select = false)]
        public double IncomeTemp { get; set; }

        [Property(Show = false, Select = false)]
        public double PayTemp { get; set; }

        [Property(Show = false, Select = false)]
        public double PayBill { get; set; }

        [Property(Show = false, Select = false)]
        public double CashBill { get; set; }

        /// <summary>
        /// UserId
        /// </summary>
        [Property(Show = false)]
        public long UserId { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        [Property(Select = false, Text = "经手人")]
        public string UserName
        {
            get
            {
                // Resolved through Cache on every read, so it stays empty until the user is in
                // Cache.UserList.
                return Cache.Name(UserId);
            }
        }

        /// <summary>
        /// AttachNum
        /// </summary>
        [Property(Text = "附件数")]
        public int AttachNum { get; set; }

        /// <summary>
        /// CreateDate
        /// </summary>
        [Property(Show = false)]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Id of the owning journal; DataService matches it to find a journal's opening-balance
        /// record.
        /// </summary>
        [Property(Show = false)]
        public long JournalId { get; set; }
    }
}

using System;
using Paway.Helper;

namespace Journal
{
    [Serializable()]
    public class FindInfo : IPropertyInfo
    {
        public FindInfo()
        {
            Name = "正在加载...";
        }

        public FindInfo(string statu, bool custom = false)
        {
            if (custom)
            {
                Name = statu;
            }
            else
            {
                Name = string.Format("正在加载...{0}", statu);
            }
        }

        [Property(Show = false)]
        public long Id { get; set; }

        [Property(Text = "状态")]
        public string Name { get; set; }
    }
}

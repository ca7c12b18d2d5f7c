/*
 * Status row shown while data loads. Name is a loading text, that text with the status appended,
 * or, when custom is true, the status alone.
 */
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

        public FindInfo(string status, bool custom = false)
        {
            if (custom)
            {
                Name = status;
            }
            else
            {
                Name = string.Format("正在加载...{0}", status);
            }
        }

        [Property(Show = false)]
        public long Id { get; set; }

        [Property(Text = "状态")]
        public string Name { get; set; }
    }
}

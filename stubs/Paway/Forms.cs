// Paway.Forms 库的替身（该库无处可取）：MControl 只留下 src/ 用到的刷新通知，不是控件。
using System;
using System.Collections.Generic;

namespace Paway.Forms
{
    public class MControl
    {
        private static readonly List<MControl> list = new List<MControl>();

        public MControl()
        {
            lock (list)
            {
                list.Add(this);
            }
        }

        /// <summary>
        /// 接收刷新通知
        /// </summary>
        public virtual void Refresh(object sender, EventArgs e) { }

        /// <summary>
        /// 通知已创建的所有MControl
        /// </summary>
        public static void RefreshAll(object sender, EventArgs e)
        {
            MControl[] all;
            lock (list)
            {
                all = list.ToArray();
            }
            foreach (var item in all)
            {
                item.Refresh(sender, e);
            }
        }
    }
}

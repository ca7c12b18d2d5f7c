using System;
namespace Journal
{
    /// <summary>
    /// 系统配置信息
    /// </summary>
    [Serializable()]
    public class AdminInfo
    {
        /// <summary>
        /// 软件名称
        /// </summary>
        public string Name { set; get; }
        /// <summary>
        /// 软件版本
        /// </summary>
        public string Version { set; get; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string MacId { set; get; }
    }
}

/*
 * Carries a search string, the data type being searched and an optional display object. Both
 * constructors set the type, the second also sets Find, and Data starts null.
 */
namespace Journal
{
    public class FindEventArgs : MControlInfo
    {
        /// <summary>
        /// 查询条件
        /// </summary>
        public string Find { get; set; }

        /// <summary>
        /// 查询与反查数据类型
        /// </summary>
        public DataType DataType { get; set; }

        /// <summary>
        /// 查询反查的显示对象
        /// </summary>
        public object Data { get; set; }

        public FindEventArgs(DataType type)
        {
            DataType = type;
        }

        public FindEventArgs(DataType type, string find)
        {
            Find = find;
            DataType = type;
        }
    }
}

/*
 * Plain Id and Name pair implementing IPropertyInfo, without the table mapping attribute the
 * stored entity classes carry.
 */
using System;
using Paway.Helper;

namespace Journal
{
    [Serializable()]
    public class PropertyInfo : IPropertyInfo
    {
        /// <summary>
        /// Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { set; get; }
    }
}

/*
 * Setting row in the Admins table keyed by Id, holding a Name and Value pair.
 * DataService.Update(name, value) inserts or rewrites it, and the constructor stamps CreateDate.
 */
using System;
using Paway.Helper;

namespace Journal
{
    [Serializable()]
    [Property(Table = "Admins", Key = "Id")]
    public class AdminBaseInfo : IAdmin, IPropertyInfo
    {
        public AdminBaseInfo()
        {
            CreateDate = DateTime.Now;
        }

        public long Id { set; get; }

        public string Name { set; get; }

        public string Value { set; get; }

        ///<summary>
        /// CreateDate
        ///</summary>
        public DateTime CreateDate { set; get; }
    }
}

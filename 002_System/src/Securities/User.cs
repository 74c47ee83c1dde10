/*
 * Security user entity with an int key, holding names, contact details, culture, time zone and a
 * free-form string dictionary in Datas.
 */
using System.Collections.Generic;
namespace System.Securities
{
    public class User : BaseEntity<int>
    {
        public virtual string Name { get; set; }

        public virtual string DisplayName { get; set; }

        public virtual string Culture { get; set; }

        public virtual string Phone { get; set; }

        public virtual string Email { get; set; }

        public virtual string TimeZone { get; set; }

        public virtual IDictionary<string, string> Datas { get; set; }
    }
}

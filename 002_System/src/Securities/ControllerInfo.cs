/*
 * Security record for a controller: name, type name, description, catalogue, owning Application
 * and its actions. The constructor starts Actions as an empty list, so it is never null on a new
 * instance.
 */
using System.Collections.Generic;
namespace System.Securities
{
    public class ControllerInfo : BaseEntity<int>
    {

        public ControllerInfo()
        {
            Actions = new List<ActionInfo>();
        }

        public virtual string Name { get; set; }

        public virtual string TypeName { get; set; }

        public virtual string Description { get; set; }

        public virtual string Catalogue { get; set; }

        public virtual ICollection<ActionInfo> Actions { get; set; }

        public virtual Application Application { get; set; }

    }
}

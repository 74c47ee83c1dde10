/*
 * Entity describing an action by its name, verbs, description, permission option and owning
 * controller, built on BaseEntity<int>.
 */
namespace System.Securities
{
    public class ActionInfo : BaseEntity<int>
    {
        public virtual string Name { get; set; }

        public virtual ActionVerbs Verbs { get; set; }

        public virtual string Description { get; set; }

        public virtual PermissionOption Permission { get; set; }

        public virtual ControllerInfo Controller { get; set; }
    }
}

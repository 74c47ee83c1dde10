/*
 * Attribute carrying one arbitrary object, given to the constructor and readable or replaceable
 * through Target.
 */
using System;

namespace System
{
    public class MapAttribute:Attribute
    {
        private object target;

        public object Target
        {
            get { return target; }
            set { target = value; }
        }

        public MapAttribute(object target)
        {
            this.Target = target;
        }
    }
}

/*
 * The descriptor PropertyHelper falls back on: it accepts any object and reads and writes its
 * public instance properties. GetProperty gives null for a name the object lacks, and a property
 * that cannot be written is left as it is. Not public, so FindDerivedTypes does not pick it up
 * before the specific descriptors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace System.Plus
{
    internal class DefultPropertyDescriptor : IPropertyDescriptor
    {
        public bool CanAccess(object instance)
        { return instance != null; }

        public IEnumerable<IPropertyAccessor> GetProperties(object instance)
        {
            return instance.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(x => x.GetIndexParameters().Length == 0)
                .Select(x => new PropertyAccess(instance, x))
                .ToList<IPropertyAccessor>();
        }

        public IPropertyAccessor GetProperty(object instance, string name)
        {
            var property = instance.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            if (property == null)
            {
                return null;
            }
            return new PropertyAccess(instance, property);
        }

        private class PropertyAccess : IPropertyAccessor
        {
            private readonly object instance;
            private readonly PropertyInfo property;

            public PropertyAccess(object instance, PropertyInfo property)
            {
                this.instance = instance;
                this.property = property;
            }

            public string Name
            { get { return property.Name; } }

            public Type PropertyType
            { get { return property.PropertyType; } }

            public object GetValue()
            {
                return property.GetValue(instance, null);
            }

            public void SetValue(object value)
            {
                if (property.CanWrite)
                {
                    property.SetValue(instance, value, null);
                }
            }
        }
    }
}

/*
 * Exposes a NameObjectCollectionBase, such as a NameValueCollection, as named properties for the
 * property-copying code. Reads and writes go through the collection's protected BaseGet and
 * BaseSet, reached by name through Reflector. Every accessor reports its type as object, because
 * the collection carries no per-key type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
namespace System.Plus
{
    public class NameObjectPropertyDescriptor : IPropertyDescriptor
    {
        #region IPropertyDescriptor 成員

        public bool CanAccess(object instance)
        { return instance is NameObjectCollectionBase; }

        public IEnumerable<IPropertyAccessor> GetProperties(object instance)
        {
            List<IPropertyAccessor> descriptors = new List<IPropertyAccessor>();

            NameObjectCollectionBase source = instance as NameObjectCollectionBase;
            if (source == null)
            {
                throw new InvalidOperationException();
            }

            // One accessor per key present at call time.
            foreach (string key in source.Keys)
            {
                descriptors.Add(new NameObjectPropertyAccess(source, key, typeof(object)));
            }
            return descriptors;
        }

        public IPropertyAccessor GetProperty(object instance, string name)
        {
            NameObjectCollectionBase source = instance as NameObjectCollectionBase;
            if (source == null)
            {
                throw new InvalidOperationException();
            }

            // An accessor is returned for any name, present or not, so writers always get one and
            // can create the entry.
            return new NameObjectPropertyAccess(source, name, typeof(object));
        }
        #endregion

        private class NameObjectPropertyAccess : IPropertyAccessor
        {
            private readonly NameObjectCollectionBase instance;
            private readonly string name;

            public NameObjectPropertyAccess(NameObjectCollectionBase instance, string name, Type propertyType)
            {
                this.instance = instance;
                this.name = name;
                PropertyType = propertyType;
            }

            public string Name
            {
                get { return name; }
            }

            public Type PropertyType { get; private set; }

            public object GetValue()
            {
                object value = Reflector.Invoke(instance, "BaseGet", name);
                // A multi-valued entry comes back as a collection, and only its first element is
                // returned, or null when it is empty. Strings are excluded from this check because
                // they are themselves enumerable.
                if (value is IEnumerable && !(value is string))
                {
                    foreach (object v in (IEnumerable)value)
                    {
                        return v;
                    }
                    return null;
                }
                else
                {
                    return value;
                }
            }

            public void SetValue(object value)
            {
                // A NameValueCollection holds text, so the value is converted with ToString, and
                // Set replaces every existing value for the name; null stays null.
                if (instance is NameValueCollection)
                {
                    ((NameValueCollection)instance).Set(name, value == null ? null : value.ToString());
                }
                else
                {
                    Reflector.Invoke(instance, "BaseSet", name, value);
                }
            }
        }
    }
}

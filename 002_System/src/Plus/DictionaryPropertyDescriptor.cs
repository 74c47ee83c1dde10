/*
 * Lets any non-generic IDictionary be read and written as a set of named properties, so the
 * property-copying code can treat dictionary entries like object properties. Each key becomes one
 * accessor whose name is the key's ToString. Its type is the runtime type of the current value, or
 * object when the value is null. Accessors read and write the live dictionary.
 */
using System.Collections;
using System.Collections.Generic;
namespace System.Plus
{
    public class DictionaryPropertyDescriptor : IPropertyDescriptor
    {
        #region IPropertyDescriptor 成員

        public bool CanAccess(object instance)
        { return instance is IDictionary; }

        public IEnumerable<IPropertyAccessor> GetProperties(object instance)
        {
            List<IPropertyAccessor> descriptors = new List<IPropertyAccessor>();

            IDictionary source = instance as IDictionary;
            if (source == null)
            {
                throw new InvalidOperationException();
            }

            // The accessors are a snapshot of the keys present at call time; entries added later
            // are not included.
            foreach (object key in source.Keys)
            {
                object value = source[key];
                Type type;
                if (value == null)
                {
                    type = typeof(object);
                }
                else
                {
                    type = value.GetType();
                }
                descriptors.Add(new DictionaryPropertyAccess(source, key, type));
            }
            return descriptors;
        }

        public IPropertyAccessor GetProperty(object instance, string key)
        {
            IDictionary source = instance as IDictionary;
            if (source == null)
            {
                throw new InvalidOperationException();
            }

            // The returned accessor is never null, even for an absent key, so copying into a
            // dictionary through GetProperty adds new entries instead of skipping them.
            object value = source[key];
            Type type;
            if (value == null)
            {
                type = typeof(object);
            }
            else
            {
                type = value.GetType();
            }
            return new DictionaryPropertyAccess(source, key, type);
        }
        #endregion

        private class DictionaryPropertyAccess : IPropertyAccessor
        {
            private readonly IDictionary instance;
            private readonly object key;

            public DictionaryPropertyAccess(IDictionary instance, object key, Type propertyType)
            {
                this.instance = instance;
                this.key = key;
                PropertyType = propertyType;
            }

            public string Name
            { get { return key.ToString(); } }


            public Type PropertyType
            {
                get;
                private set;
            }

            public object GetValue()
            {
                return instance[key];
            }

            public void SetValue(object value)
            {
                // Writes an existing key through the indexer and adds a missing one with Add.
                if (instance.Contains(key))
                    instance[key] = value;
                else
                    instance.Add(key, value);
            }
        }
    }
}

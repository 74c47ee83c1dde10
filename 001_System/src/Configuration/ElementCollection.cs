/*
 * Typed wrapper over ConfigurationElementCollection that creates elements of T and keys each one
 * by its ToString result, exposing string and integer indexers plus add, remove and lookup
 * helpers.
 */
using System.Configuration;
using System.Configuration.Ioc;

namespace System.Configuration
{
    public class ElementCollection<T> : ConfigurationElementCollection where T : ConfigurationElement
    {
        #region Indexers

        public T this[string key]
        {
            get
            {
                // Returns null when no element has that key, which Contains relies on.
                return (T)BaseGet(key);
            }

            set
            {
                // Replaces any element under key; the removal runs only when the collection is not
                // read-only.
                if (!this.IsReadOnly())
                {
                    BaseRemove(key);
                }
                Add(value);
            }
        }

        public T this[int index]
        {
            get
            {
                return (T)BaseGet(index);
            }

            set
            {
                if (!this.IsReadOnly())
                {
                    // Removes the element currently at index so that value takes its place instead
                    // of pushing it along.
                    if (BaseGet(index) != null)
                    {
                        BaseRemoveAt(index);
                    }
                }
                BaseAdd(index, value);
            }
        }

        #endregion

        #region Public Methods

        public void Add(T element)
        {
            BaseAdd(element);
        }

        public void Clear()
        {
            BaseClear();
        }

        public bool Contains(string key)
        {
            return BaseGet(key) != null;
        }

        public int IndexOf(T element)
        {
            return BaseIndexOf(element);
        }

        public void Remove(T element)
        {
            BaseRemove(GetElementKey(element));
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            // Requires T to have a public parameterless constructor; the configuration system
            // calls this for each element it reads.
            return Activator.CreateInstance<T>();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Element keys are the element's ToString text, so two elements with the same text
            // collide as duplicates.
            return element.ToString();
        }
        
        #endregion
    }
}

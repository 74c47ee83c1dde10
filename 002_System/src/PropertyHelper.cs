/*
 * Picks a property descriptor for an object from a list built once. The list holds every
 * IPropertyDescriptor type that Reflector.FindDerivedTypes returns for this assembly, instantiated
 * in that order, followed by DefultPropertyDescriptor as the fallback. GetProperties and
 * GetProperty ask each descriptor in turn and delegate to the first one whose CanAccess accepts
 * the instance.
 */
using System.Plus;
using System.Collections.Generic;

namespace System
{
    public static class PropertyHelper
    {
        static List<IPropertyDescriptor> descriptors;

        static PropertyHelper()
        {
            descriptors = new List<IPropertyDescriptor>();

            var types = Reflector.FindDerivedTypes(typeof(PropertyHelper).Assembly, typeof(IPropertyDescriptor), false);

            foreach (var type in types)
            {
                var instance = Reflector.CreateInstance(type) as IPropertyDescriptor;
                descriptors.Add(instance);
            }

            descriptors.Add(new DefultPropertyDescriptor());
        }

        public static IEnumerable<IPropertyAccessor> GetProperties(object instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            foreach (var descriptor in descriptors)
            {
                if (descriptor.CanAccess(instance))
                {
                    return descriptor.GetProperties(instance);
                }
            }

            // Reached only when no descriptor accepts the instance; callers get an empty sequence
            // rather than null.
            return new IPropertyAccessor[] { };
        }

        public static IPropertyAccessor GetProperty(object instance, string propertyName)
        {
            // Unlike GetProperties, this method does not reject a null instance but hands it to
            // each CanAccess. No match returns null.
            foreach (var descriptor in descriptors)
            {
                if (descriptor.CanAccess(instance))
                {
                    return descriptor.GetProperty(instance, propertyName);
                }
            }

            return null;
        }
    }
}

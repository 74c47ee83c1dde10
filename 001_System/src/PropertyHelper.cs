/*
 * Picks a property descriptor strategy for an object and returns its property accessors. The
 * static constructor uses Reflectior to create every IPropertyDescriptor implementation in this
 * assembly and appends DefultPropertyDescriptor last. Lookups ask each descriptor in that order
 * and use the first whose CanAccess accepts the instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Plus;

namespace System
{
    public static class PropertyHelper
    {
        static List<IPropertyDescriptor> descriptors;
        static PropertyHelper()
        {
            descriptors = new List<IPropertyDescriptor>();

            foreach (var ins in Reflectior.FindDerivedTypes(typeof(PropertyHelper).Assembly, typeof(IPropertyDescriptor), false))
            {
                descriptors.Add(Reflectior.GetInstance(ins) as IPropertyDescriptor);
            }

            // Added after the discovered descriptors, so it is consulted only when none of them
            // accepts the instance.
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

            // When no descriptor accepts the instance the result is an empty sequence; GetProperty
            // returns null in that case.
            return new IPropertyAccessor[0];
        }

        public static IPropertyAccessor GetProperty(object instance, string propertyName)
        {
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

/*
 * Small extension methods: a tick conversion, blanking empty strings, an inclusive range test and
 * a null-aware struct conversion.
 */
using System;

namespace System
{
    public static class ObjectExtensions
    {
        public static DateTime ToLocalTime(this long utcTicks)
        {
            // Multiplies by 10000 ticks per millisecond, so 1000 gives one second past
            // DateTime.MinValue. Then 1911 years are added, and the unspecified-kind result is
            // treated as UTC by ToLocalTime.
            var d = new DateTime(utcTicks * TimeSpan.TicksPerMillisecond);
            d = d.AddYears(1911);
           
            return d.ToLocalTime();
        }
        public static void EmptyToNull(this object entity)
        {
            var props = System.ComponentModel.TypeDescriptor.GetProperties(entity);

            foreach (System.ComponentModel.PropertyDescriptor prop in props)
            {
                if (prop.PropertyType == typeof(string))
                {
                    if (string.Empty.Equals(prop.GetValue(entity)))
                    {
                        prop.SetValue(entity, null);
                    }
                }
            }
        }

        public static bool Between(this int source, int start, int end)
        {
            // Both bounds are inclusive, so 5.Between(1, 5) is true; a start greater than the end
            // is always false.
            return source >= start && source <= end;
        }

        public static Nullable<T> ToNullable<T>(this object source) where T : struct
        {
            // DBNull counts as null. Other values go through Convert.ChangeType, so "42" to int
            // gives 42, and unconvertible input throws.
            if (source == null || source is DBNull)
            {
                return null;
            }
            return new Nullable<T>((T)Convert.ChangeType(source, typeof(T)));
        }
    }
}

/*
 * Parses the value's string form, name or number, into an enum target; other targets return false
 * and leave value untouched.
 */
using System;

namespace System.Plus
{
    public class EnumConverter : IValueConverter
    {
        public bool Convert(Type targetType, ref object value)
        {
            if (targetType.IsEnum)
            {
                value = value == null ? Activator.CreateInstance(targetType) : Enum.Parse(targetType, value.ToString());
                return true;
            }

            return false;
        }
    }
}

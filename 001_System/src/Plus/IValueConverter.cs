/*
 * A rule of Reflectior.ConvertValue: returns true when it handles the target type, after it has
 * replaced value with the converted one; returns false and leaves value alone otherwise.
 */
using System;

namespace System.Plus
{
    public interface IValueConverter
    {
        bool Convert(Type targetType, ref object value);
    }
}

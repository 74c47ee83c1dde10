/*
 * Handles only string targets: DateTime becomes "yyyy-MM-dd HH:mm:ss" text, other values use
 * ToString, and null stays null while still reporting success.
 */
using System;

namespace System.Plus
{
    public class StringConverter : IValueConverter
    {
        public bool Convert(Type targetType, ref object value)
        {
            if (targetType != typeof(string))
            {
                return false;
            }

            if (value != null)
            {
                var type = value.GetType();

                if (type == typeof(DateTime))
                {
                    // Uses a 24-hour clock, so 3:05:09 PM is written as 15:05:09.
                    value = string.Format("{0:yyyy-MM-dd HH:mm:ss}", value);
                }
                else
                {
                    value = value.ToString();
                }
            }
            return true;
        }
    }
}

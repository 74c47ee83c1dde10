/*
 * An IValueConverter that accepts only Nullable<> targets and converts the value into that
 * nullable type, turning null and blank strings into null. For any other target it returns false,
 * so the caller can try another converter.
 */
using System.Linq;

namespace System.Plus
{
    /// <summary>
    /// 將新值先等於Nullable
    /// </summary>
    public class NullableConverter : IValueConverter
    {
        public bool Convert(Type targetType, ref object value)
        {
            if (!targetType.IsGenericType)
            {
                return false;
            }
            if (targetType.GetGenericTypeDefinition() != typeof(Nullable<>))
            {
                return false;
            }

            if (value == null)
            {
                value = null;
            }
            else
            {
                // With int? as the target, an int 5 is wrapped directly and the string "5" first
                // goes through Convert.ChangeType to become 5. "  " becomes null, and text that
                // does not parse makes ChangeType throw.
                Type valueType = targetType.GetGenericArguments().First();
                if (valueType.IsInstanceOfType(value))
                {
                    value = Activator.CreateInstance(targetType, value);
                }
                else
                {
                    if (value is string && string.IsNullOrWhiteSpace(value as string))
                    {
                        value = null;
                    }
                    else
                    {
                        value = Activator.CreateInstance(targetType, System.Convert.ChangeType(value, valueType));
                    }
                }
            }
            return true;
        }
    }
}

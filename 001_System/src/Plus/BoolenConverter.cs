/*
 * An IValueConverter that accepts only bool targets, rewrites the ref value and returns true.
 */
namespace System.Plus
{
    /// <summary>
    /// 將1,true轉換為boolean
    /// </summary>
    public class BoolenConverter : IValueConverter
    {
        public bool Convert(Type targetType, ref object value)
        {
            if (targetType != typeof(bool))
            {
                return false;
            }
            if (value == null)
            {
                value = false;
            }
            else
            {
                var condition = value.ToString();
                // "1" and "true" in any casing give true; null, "0", "yes" and any other text give
                // false.
                value = (condition == "1" || condition.Equals("true", StringComparison.CurrentCultureIgnoreCase));
            }
            return true;
        }
    }
}

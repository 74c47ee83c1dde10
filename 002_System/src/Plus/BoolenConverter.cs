/*
 * Converter that claims only bool targets and always succeeds for them: null becomes false, "1" or
 * "true" in any case becomes true, and any other text becomes false.
 */
namespace System.Plus
{
    public class BoolenConverter : IValueConverter
    {
        public bool Convert(Type targetType, ref object value)
        {
            if (targetType != typeof(bool)) { return false; }

            if (value == null)
            {
                value = false;
            }
            else
            {
                string strVal = value.ToString();
                value = (strVal == "1" || strVal.Equals("true", StringComparison.CurrentCultureIgnoreCase));
            }

            return true;
        }

    }
}

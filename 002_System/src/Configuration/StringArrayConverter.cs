/*
 * Converts a configuration attribute string into a string array by splitting on a one-character
 * separator, which is a comma unless changed.
 */
using System.ComponentModel;
using System.Globalization;

namespace System.Configuration
{
    public class StringArrayConverter : ConfigurationConverterBase
    {

        string listSeparator;

        public StringArrayConverter()
        {
            this.listSeparator = ",";
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {

            string s = value as string;
            if (s != null)
            {
                // Empty pieces are dropped, so "a,,b," becomes { "a", "b" } and an empty string
                // becomes an empty array.
                return s.Split(new string[] { ListSeparator }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                // Input that is not a string goes to the base converter.
                return base.ConvertFrom(context, culture, value);
            }
        }

        public string ListSeparator
        {
            get { return this.listSeparator; }
            set
            {
                // Assigning null restores the comma. Any other value must be exactly one
                // character, or an ArgumentException is thrown and the old separator is kept.
                if (value != null)
                {
                    if (value.Length != 1)
                    {
                        throw new ArgumentException("The 'ListSeparator' must be exactly one character in length.");
                    }
                    this.listSeparator = value;
                }
                else this.listSeparator = ",";
            }
        }
    }
}

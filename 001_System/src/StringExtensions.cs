/*
 * Extension helpers that format dates and numbers, parse strings into enums, integers and dates,
 * and fill format strings by position or from an object's properties. Others handle JSON
 * serialisation with one settings recipe, encoding conversion and Base64, and cutting or masking
 * text. The property-based FormatWith reads values through Reflectior.GetProperty, and each JSON
 * call builds fresh settings with GetJsonConvertSetting.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace System
{
    public static class StringExtensions
    {
        /// <summary>
        /// Each match takes two characters plus up to two more; the replacement keeps the first,
        /// turns the second into * and keeps the rest.
        /// </summary>
        public static Regex encryptedRegex = new Regex("(.)(.)(.{0,2})", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        public static string encryptedRegexReplace = "$1*$3";

        #region DateTimeToSTring

        public static string ToDateString(this DateTime target)
        {
            // In custom formats, / and : stand for the current culture's date and time separators,
            // so output varies by culture; the month comes first.
            return target.ToString("MM/dd/yyyy");
        }

        public static string ToDateString(this DateTime? target)
        {
            if (target != null)
            {
                return target.Value.ToString("MM/dd/yyyy");
            }
            return string.Empty;
        }

        public static string ToDateTimeString(this DateTime target, string separate = " ")
        {
            // separate becomes part of the format string, so characters with a format meaning in
            // it, such as d or h, are interpreted rather than copied. HH is a 24-hour clock.
            return target.ToString("MM/dd/yyyy" + separate + "HH:mm");
        }

        public static string ToDateTimeString(this DateTime? target, string separate = " ")
        {
            if (target != null)
            {
                return target.Value.ToString("MM/dd/yyyy" + separate + "HH:mm");
            }
            return string.Empty;
        }

        #endregion DateTimeToSTring

        #region NumberToString

        public static string ToMoneyString(this int target)
        {
            // n0 adds the culture's group separators, so 1234567 gives 1,234,567 in en-US; a null
            // value prints "0".
            return target.ToString("n0");
        }

        public static string ToMoneyString(this int? target)
        {
            if (target != null)
            {
                return target.Value.ToString("n0");
            }
            return "0";
        }

        public static string ToDiscountString(this double target)
        {
            // n2 rounds to two decimals with group separators, so 1234.5 gives 1,234.50 in en-US;
            // null prints "0.00" whatever the culture.
            return target.ToString("n2");
        }

        public static string ToDiscountString(this double? target)
        {
            if (target != null)
            {
                return target.Value.ToString("n2");
            }

            return "0.00";
        }

        #endregion NumberToString

        #region FormatToException

        public static T ToEnum<T>(this string source)
        {
            // Enum.Parse is case-sensitive, accepts names or numeric text, and throws for unknown
            // names; T must be an enum type.
            return (T)Enum.Parse(typeof(T), source);
        }

        public static int ToEnumValue<T>(this string source)
        {
            return Convert.ToInt32(Enum.Parse(typeof(T), source));
        }

        public static int ToEnumValue(this string source, Type type)
        {
            return Convert.ToInt32(Enum.Parse(type, source));
        }

        public static int ToInt32(this string x)
        {
            // Convert.ToInt32 returns 0 for null but throws FormatException for blank or
            // non-numeric text and OverflowException beyond the int range.
            return Convert.ToInt32(x);
        }

        /// <summary>
        /// Null, blank, non-numeric and out-of-range text all give 0.
        /// </summary>
        public static int ToInt32OrZero(this string x)
        {
            var value = x.ToNullableInt32();
            return value == null ? 0 : value.Value;
        }

        public static int? ToNullableInt32(this string x)
        {
            if (string.IsNullOrWhiteSpace(x))
            {
                return null;
            }

            int result;
            // TryParse follows the current culture and fails on overflow, which gives null.
            if (int.TryParse(x, out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Blank or unparsable text keeps defaultValue, which is null unless one is passed.
        /// </summary>
        public static DateTime? ToDateTime(this string str, DateTime? defaultValue = null)
        {
            DateTime? result = defaultValue;
            if (!string.IsNullOrWhiteSpace(str))
            {
                DateTime date;
                if (DateTime.TryParse(str, out date))
                {
                    result = date;
                }
            }

            return result;
        }

        #endregion FormatToException

        #region FormatWith

        public static string FormatWith(this string format, IFormatProvider provider, params object[] args)
        {
            if (format == null)
                throw new ArgumentNullException("format");
            return string.Format(provider, format, args);
        }

        /// <summary>
        /// The null argument routes this call to the property-based overload below, with no format
        /// provider.
        /// </summary>
        public static string FormatWith(this string format, object source)
        {
            return FormatWith(format, null, source);
        }

        public static string FormatWith(this string format, IFormatProvider provider, object source)
        {
            if (format == null)
                throw new ArgumentNullException("format");
            // A placeholder is a property path made of word characters, dots or brackets, an
            // optional :format, and runs of braces on each side. Matches are handled in order, and
            // each is rewritten to its positional index with the same braces and format. "{Name}
            // owes {Total:n2}" becomes "{0} owes {1:n2}" with values [Name, Total]. The path 0
            // stands for the source object itself.
            var r = new Regex(@"(?<start>\{)+(?<property>[\w\.\[\]]+)(?<format>:[^}]+)?(?<end>\})+",
              RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
            var values = new List<object>();
            string rewrittenFormat = r.Replace(format, delegate (Match m)
            {
                Group startGroup = m.Groups["start"];
                Group propertyGroup = m.Groups["property"];
                Group formatGroup = m.Groups["format"];
                Group endGroup = m.Groups["end"];

                values.Add((propertyGroup.Value == "0")
                  ? source
                  : Reflectior.GetProperty(source, propertyGroup.Value));

                // Brace runs keep their counts, so {{Name}} becomes {{0}}, which string.Format
                // prints literally, though the property is still read.
                return new string('{', startGroup.Captures.Count)
                  + (values.Count - 1) + formatGroup.Value
                  + new string('}', endGroup.Captures.Count);
            });
            return string.Format(provider, rewrittenFormat, values.ToArray());
        }

        #endregion FormatWith

        #region JSON

        public static string ToJson(this object target)
        {
            var setting = GetJsonConvertSetting();
            return JsonConvert.SerializeObject(target, Formatting.None, setting);
        }

        /// <summary>
        /// With no target type, Json.NET returns JSON objects and arrays as JObject and JArray, not
        /// typed objects.
        /// </summary>
        public static object ConventJson(this string target)
        {
            var setting = GetJsonConvertSetting();
            return JsonConvert.DeserializeObject(target, setting);
        }

        public static object ConventJson(this string target, Type type)
        {
            var setting = GetJsonConvertSetting();
            return JsonConvert.DeserializeObject(target, type, setting);
        }

        public static T ConventJson<T>(this string target)
        {
            var setting = GetJsonConvertSetting();
            return JsonConvert.DeserializeObject<T>(target, setting);
        }

        private static JsonSerializerSettings GetJsonConvertSetting()
        {
            var setting = new JsonSerializerSettings();
            // Values whose type is named EntityWrapperWithoutRelationships`1 serialise as null,
            // and enums serialise as their names. In a reference loop, the repeating property is
            // skipped instead of throwing.
            setting.Converters.Add(new EntityIgnoreJsonConverter());
            setting.Converters.Add(new StringEnumConverter());
            setting.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;

            return setting;
        }

        #endregion JSON

        #region Encode/Decode

        public static string ConvertEncoding(this string x, Encoding srcEncoding, Encoding dstEncoding)
        {
            // Characters the destination encoding cannot represent come back as its fallback
            // characters; other text is unchanged.
            var srcBuffer = srcEncoding.GetBytes(x);

            var dstBuffer = Encoding.Convert(srcEncoding, dstEncoding, srcBuffer);

            return dstEncoding.GetString(dstBuffer);
        }

        public static string ToBase64(this string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        public static string FromBase64(this string value)
        {
            // Both directions use UTF-8, and invalid Base64 throws FormatException.
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }

        #endregion Encode/Decode

        #region String

        //取左邊多少文字
        public static string Left(this string value, int length, string show = null)
        {
            // show is added only when text is cut: "abcdef".Left(3, "...") gives "abc...", while
            // "abc" stays "abc". Null or blank input comes back unchanged.
            if (!string.IsNullOrWhiteSpace(value) && value.Length > length)
            {
                value = value.Substring(0, length) + show;
            }
            return value;
        }

        //取右邊多少文字
        public static string Right(this string value, int length)
        {
            // Null or blank input comes back unchanged; "abcdef".Right(2) gives "ef", and
            // "abc".Right(5) gives "abc".
            if (!string.IsNullOrWhiteSpace(value))
            {
                //確認大於零
                value = value.Substring(Math.Max(0, value.Length - length));
            }

            return value;
        }

        public static bool HasValue(this string str)
        {
            return !string.IsNullOrWhiteSpace(str);
        }

        public static IEnumerable<T> Split<T>(this string source, char[] separators = null)
        {
            separators = separators ?? new char[] { ',' };

            // Empty parts are dropped, and each part is converted lazily, so conversion errors
            // appear only during enumeration; "1,,2".Split<int>() gives 1 and 2.
            var parts = source.Split(separators, StringSplitOptions.RemoveEmptyEntries);

            return parts
              .Select(x => (T)Convert.ChangeType(x, typeof(T)));
        }

        #endregion String

        #region Format

        public static string FormatWith(this string source, params object[] args)
        {
            if (source == null)
                throw new ArgumentNullException("format");
            return string.Format(source, args);
        }

        #endregion Format

        #region 去除字段中間某字串並轉換*，例如去除文字中間文字轉換為'1*34'
        /// <summary>
        /// 去除文字中間文字轉換文模糊文字
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string Encrypted(this string source)
        {
            // "12345" gives "1*345": the first match, 1234, becomes 1*34, and the lone 5 stays
            // because a match needs at least two characters. "abcdefgh" gives "a*cde*gh".
            return encryptedRegex.Replace(source, encryptedRegexReplace);
        }
        #endregion
    }
}

/*
 * Extension methods for formatting dates, money and discounts, and for parsing strings into enums,
 * ints and dates. Also covers template formatting, JSON through Json.NET, encoding and Base64
 * conversion, truncation, splitting and SHA-1 hashing. Date patterns come from the DateFormat and
 * DateTimeFormat app settings through ConfigHelper, read once by the static constructor. All JSON
 * methods share one settings builder, and hashing goes through a single SHA1 instance guarded by a
 * lock.
 */
using System;
using Newtonsoft.Json;
using System.Text;
using Newtonsoft.Json.Converters;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using System.Linq;
using System.Collections;

namespace System
{
    public static class StringExtensions
    {
        /// <summary>
        /// One instance is shared by all threads. HashAlgorithm objects are not safe for concurrent
        /// use, hence the lock in GetSha1Hash.
        /// </summary>
        static SHA1 sha1 = SHA1.Create();

        static readonly string _dateFormat;
        static readonly string _dateTimeFormat;
        static StringExtensions()
        {
            // Read once per process, with yyyy-MM-dd and yyyy-MM-dd HH:mm as defaults; later
            // setting changes are not picked up.
            _dateFormat = ConfigHelper.GetAppSetting("DateFormat", "yyyy-MM-dd");
            _dateTimeFormat = ConfigHelper.GetAppSetting("DateTimeFormat", "yyyy-MM-dd HH:mm");
        }

        #region 日期

        public static string ToDateString(this DateTime target)
        {
            return target.ToString(_dateFormat);
        }

        public static string ToDateString(this DateTime? target)
        {
            if (target != null)
            {
                return target.Value.ToString(_dateFormat);
            }

            // Null formats as an empty string, unlike the money and discount overloads, which
            // return a zero text.
            return string.Empty;
        }

        public static string ToDateTimeString(this DateTime target)
        {
            return target.ToString(_dateTimeFormat);
        }

        public static string ToDateTimeString(this DateTime? target)
        {
            if (target != null)
            {
                return target.Value.ToString(_dateTimeFormat);
            }
            return string.Empty;
        }

        #endregion

        #region 金錢

        public static string ToMoneyString(this int target)
        {
            // Group separators follow the current culture; for example, 1234567 gives "1,234,567"
            // under en-US.
            return target.ToString("n0");
        }

        public static string ToMoneyString(this int? target)
        {
            if (target != null)
            {
                return target.Value.ToString("n0");
            }
            // Null is shown as "0", which matches what ToMoneyString gives for zero.
            return "0";
        }

        #endregion

        #region 折扣

        public static string ToDiscountString(this double target)
        {
            // Formats with two rounded decimals; for example, 0.8567 gives "0.86" under en-US.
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

        #endregion

        #region 轉換

        public static T ToEnum<T>(this string source)
        {
            // Enum.Parse is case-sensitive and also accepts numeric text or comma-separated names.
            // Unknown names throw ArgumentException.
            return (T)Enum.Parse(typeof(T), source);
        }

        public static int ToEnumValue<T>(this string source)
        {
            // Converts the parsed enum to its underlying number. Values outside the int range
            // throw OverflowException.
            return Convert.ToInt32(Enum.Parse(typeof(T), source));
        }

        public static int ToEnumValue(this string source, Type type)
        {
            return Convert.ToInt32(Enum.Parse(type, source));
        }

        public static int ToInt32(this string x)
        {
            // Convert.ToInt32 returns 0 for null but throws FormatException for blank or
            // non-numeric text.
            return Convert.ToInt32(x);
        }

        public static int ToInt32OrZero(this string x)
        {
            var result = ToNullableInt32(x);
            if (result == null)
            {
                return 0;
            }

            return result.Value;
        }

        public static int? ToNullableInt32(this string x)
        {
            int result;
            // int.TryParse tolerates surrounding whitespace, so " 42 " gives 42, while "4.2" or an
            // overflowing value gives null.
            if (!string.IsNullOrWhiteSpace(x) && int.TryParse(x, out result))
            {
                return result;
            }

            return null;
        }

        public static DateTime? ToDateTime(this string str, DateTime? defaultValue = null)
        {
            DateTime? value = defaultValue;
            DateTime result;

            // Parsing uses the current culture. Blank or unparseable text returns defaultValue,
            // which is null unless the caller supplies one.
            if (!string.IsNullOrWhiteSpace(str) && DateTime.TryParse(str, out result))
            {
                value = result;
            }

            return value;
        }


        public static string FormatWith(this string format, IFormatProvider provider, params object[] args)
        {
            if (format == null)
            {
                throw new ArgumentNullException("format");
            }

            return string.Format(provider, format, args);
        }

        /// <summary>
        /// A call with a single non-array argument binds here rather than to the params overload.
        /// In that case "{0}" stands for the whole object and other placeholders are read as
        /// property names.
        /// </summary>
        public static string FormatWith(this string format, object source)
        {
            return FormatWith(format, null, source);
        }

        public static string FormatWith(this string format, IFormatProvider provider, object source)
        {
            if (format == null)
            {
                throw new ArgumentNullException("format");
            }

            // Matches placeholders such as {Name}, {Order.Total:n2} or {Items[0]}: a run of
            // opening braces, a property path of word characters, dots and brackets, an optional
            // format, and closing braces.
            Regex r = new Regex(@"(?<start>\{)+(?<property>[\w\.\[\]]+)(?<format>:[^}]+)?(?<end>\})+",
              RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.Compiled);

            List<object> values = new List<object>();
            string rewrittenFormat = r.Replace(format, delegate (Match m)
            {
                Group startGroup = m.Groups["start"];
                Group propertyGroup = m.Groups["property"];
                Group formatGroup = m.Groups["format"];
                Group endGroup = m.Groups["end"];

                // "0" stands for the source itself; any other name is looked up with
                // Reflector.GetProperty. Each match adds one value, even when the same name
                // repeats.
                values.Add((propertyGroup.Value == "0")
                  ? source
                  : Reflector.GetProperty(source, propertyGroup.Value, false));

                // Rewrites the placeholder to the index of its value, keeping the brace counts and
                // the format. For example, "{Name} owes {Total:n2}" becomes "{0} owes {1:n2}" with
                // values [Name, Total].
                return new string('{', startGroup.Captures.Count) + (values.Count - 1) + formatGroup.Value
                  + new string('}', endGroup.Captures.Count);
            });

            return string.Format(provider, rewrittenFormat, values.ToArray());
        }
        #endregion

        #region Json

        public static string ToJson(this object target)
        {
            var settings = GetJsonConvertSetting();

            // Enums serialize as their names, and properties that would loop back to an object
            // already being written are skipped. Output has no indentation.
            return JsonConvert.SerializeObject(target, Formatting.None, settings);
        }

        public static object FromJson(this string target)
        {
            var settings = GetJsonConvertSetting();

            // Without a target type, Json.NET returns JObject or JArray for JSON objects and
            // arrays, not CLR types.
            return JsonConvert.DeserializeObject(target, settings);
        }

        public static object FromJson(this string target, Type type)
        {
            var settings = GetJsonConvertSetting();

            return JsonConvert.DeserializeObject(target, type, settings);
        }

        public static T FromJson<T>(this string target)
        {
            var settings = GetJsonConvertSetting();

            return JsonConvert.DeserializeObject<T>(target, settings);
        }

        #endregion

        /// <summary>
        /// 轉換字串
        /// </summary>
        public static string ConvertEncoding(this string x, Encoding srcEncoding, Encoding dstEncoding)
        {
            // Characters missing from dstEncoding are replaced according to its fallback, so the
            // result can differ from the input.
            var bytes = Encoding.Convert(srcEncoding, dstEncoding, srcEncoding.GetBytes(x));
            return dstEncoding.GetString(bytes);
        }
        /// <summary>
        /// 轉換為Base64
        /// </summary>
        public static string ToBase64(this string value)
        {
            // Encodes the UTF-8 bytes, so "abc" gives "YWJj". FromBase64 reverses this and throws
            // FormatException on invalid input.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }
        /// <summary>
        /// 轉換由Base64
        /// </summary>
        public static string FromBase64(this string value)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
        /// <summary>
        /// 指定字元做抽換
        /// </summary>
        public static string Left(this string value, int length, string show = null)
        {
            if (!string.IsNullOrWhiteSpace(value) && value.Length > length)
            {
                // Truncates only when the string is longer than length, then appends show; for
                // example, "abcdef".Left(3, "...") gives "abc...". Shorter, null or
                // whitespace-only strings come back unchanged, without the suffix.
                value = value.Substring(0, length) + show;
            }
            return value;
        }
        /// <summary>
        /// 指定字元做抽換
        /// </summary>
        public static string Right(this string value, int length)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Keeps the last length characters; for example, "abcdef".Right(2) gives "ef". A
                // length beyond the string's size returns the whole string.
                value = value.Substring(Math.Max(0, value.Length - length));
            }
            return value;
        }
        /// <summary>
        /// 檢查字串是否為空
        /// </summary>
        public static bool HasValue(this string str)
        {
            return !string.IsNullOrWhiteSpace(str);
        }

        /// <summary>
        /// 驗證並回傳字串 by ","
        /// </summary>
        /// <param name="source"></param>
        /// <param name="separators"></param>
        /// <returns></returns>
        public static IEnumerable<string> Split(this string source, char[] separators = null)
        {
            separators = separators ?? new[] { ',' };

            // Calls the string instance method, not this extension, and drops empty entries, so
            // "a,,b" gives a and b.
            return source.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// 驗證並回傳字串 by ","
        /// </summary>
        /// <param name="source"></param>
        /// <param name="separators"></param>
        /// <returns></returns>
        public static IEnumerable<T> Split<T>(this string source, char[] separators = null)
        {
            separators = separators ?? new[] { ',' };

            string[] targets = source.Split(separators, StringSplitOptions.RemoveEmptyEntries);

            // Select is deferred, so a value that ChangeType cannot convert throws only when the
            // result is enumerated; for example, "1,x".Split<int>() fails on the second item.
            return targets.Select(x => (T)Convert.ChangeType(x, typeof(T)));
        }
        /// <summary>
        /// 處理字串Format
        /// </summary>
        /// <param name="source"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string FormatWith(this string source, params object[] args)
        {
            if (source == null)
            {
                throw new ArgumentNullException("format");
            }

            // Formats positionally with the current culture. A null source throws before
            // string.Format is reached.
            return string.Format(source, args);
        }

        /// <summary>
        /// 驗證字串是否為空白
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool IsNullOrWhiteSpace(this string source)
        {
            return string.IsNullOrWhiteSpace(source);
        }

        private static JsonSerializerSettings GetJsonConvertSetting()
        {
            // Creates a new settings object on each call, so converter instances are never shared
            // between calls.
            return new JsonSerializerSettings
            {
                Converters = { new EntityIgnoreJsonConverter(), new StringEnumConverter() },
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };
        }

        /// <summary>
        /// 計算字串SHA1雜湊值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetSha1Hash(this string value)
        {
            byte[] hash;
            // The lock serializes use of the shared instance, and only the hash computation needs
            // it.
            lock (sha1)
            {
                hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(value));
            }
            var builder = string.Empty;

            foreach (byte item in hash)
            {
                // Each byte becomes two uppercase hex digits, so the 20-byte SHA-1 digest gives a
                // 40-character string.
                builder += string.Format("{0,2:X2}", item);
            }

            return builder;
        }
    }
}

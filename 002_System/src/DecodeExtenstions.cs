/*
 * Turns numeric or enum values into display text, either by looking them up in an int-keyed
 * dictionary or by using them as an index into a string array. Every overload converts the value
 * with Convert.ToInt32. Each falls back to a default text when the value, or its nullable wrapper,
 * has no match.
 */
using System.Collections.Generic;
using System.Linq;
namespace System
{
    /// <summary>
    /// 讓顯示的文字是有意義代表的型別
    /// </summary>
    public static class DecodeExtenstions
    {
        /// <summary>        /// 透過字典，來轉換外觀        /// </summary>
        /// <param name="value">原本的值</param>
        /// <param name="message">轉換的參數與外觀，對應到的字典</param>
        /// <returns>轉換後的外觀</returns>
        public static string Decode(this ValueType value, IDictionary<int, string> messages,string defaultMessage=null)
        {
            int key = Convert.ToInt32(value);
            // For a missing key, defaultMessage is used when given, otherwise the dictionary's
            // last enumerated value. For example, {0:"No", 1:"Yes"} with value 5 gives "Yes".
            if (messages.ContainsKey(key) == true)
                return messages[key];
            else 
            {
                if (defaultMessage == null)
                    return messages.Values.LastOrDefault();
                else
                    return defaultMessage;
            }
        }

        /// <summary>        /// 透過字典，來轉換外觀        /// </summary>
        /// <param name="value">原本的值</param>
        /// <param name="message">轉換的參數與外觀，對應到的字典</param>
        /// <returns>轉換後的外觀</returns>
        public static string Decode<T>(this Nullable<T> value, IDictionary<int, string> messages, string defaultMessage = null) where T : struct
        {
            if (value.HasValue)
                return Decode(value.Value, messages, defaultMessage);
            else
            {
                if (defaultMessage == null)
                    return messages.Values.LastOrDefault();
                else
                    return defaultMessage;
            }
        }

        /// <summary>        /// 透過字串陣列，來轉換外觀        /// </summary>
        /// <param name="value">原本的值</param>
        /// <param name="message">轉換的參數</param>
        /// <returns>轉換後的外觀</returns>
        public static string Decode(this ValueType value, params string[] messages)
        {
            int index = Convert.ToInt32(value);
            // Out-of-range indexes, whether negative or too large, map to the last string. For
            // example, value 5 with ("Off", "On", "Unknown") gives "Unknown", and an empty array
            // gives null.
            if (index >= messages.Length || index <0)
                return messages.LastOrDefault();

            return messages[index];
        }
        /// <summary>        /// 透過字串陣列，來轉換外觀        /// </summary>
        /// <param name="value">原本的值</param>
        /// <param name="message">轉換的參數</param>
        /// <returns>轉換後的外觀</returns>
        public static string Decode<T>(this Nullable<T> value, params string[] messages) where T : struct
        {
            // A null value is treated like an out-of-range index and gets the last string.
            if (value.HasValue)
                return Decode(value.Value, messages);
            else
                return messages.LastOrDefault();
        }
    }
}

/*
 * Turns a numeric value, or a nullable one, into a message. The message is looked up by key in a
 * dictionary or by position in a string array. When nothing fits, it falls back to a given default
 * or to the last message.
 */
using System.Collections.Generic;
using System.Linq;

namespace System
{
    public static class DecodeExtenstions
    {
        #region 取number對應循序

        public static string Decode(this ValueType value, IDictionary<int, string> messages, string defaultMessage = null)
        {
            // Convert.ToInt32 accepts enums and other numeric value types and rounds fractions, so
            // 2.6 looks up key 3.
            var number = Convert.ToInt32(value);
            if (messages.ContainsKey(number))
            {
                return messages[number];
            }
            else
            {
                if (defaultMessage == null)
                {
                    // With no default, an unknown key gives the last value in the dictionary's
                    // enumeration order, or null for an empty dictionary.
                    return messages.Values.LastOrDefault();
                }
                return defaultMessage;
            }
        }

        public static string Decode<T>(this Nullable<T> value, IDictionary<int, string> messages, string defaultMessage = null) where T : struct
        {
            if (value.HasValue)
            {
                return Decode(value.Value, messages, defaultMessage);
            }
            else
            {
                if (defaultMessage == null)
                {
                    return messages.Values.LastOrDefault();
                }
                return defaultMessage;
            }
        }

        public static string Decode(this ValueType value, params string[] messages)
        {
            var number = Convert.ToInt32(value);
            // With messages ("off", "on", "unknown"), 1 gives "on", while -1 or 5 fall back to the
            // last entry, "unknown".
            if (number >= messages.Length || number < 0)
            {
                return messages.LastOrDefault();
            }
            return messages[number];
        }

        public static string Decode<T>(this Nullable<T> value, params string[] messages) where T : struct
        {
            if (value.HasValue)
            {
                return Decode(value.Value, messages);
            }
            else
            {
                // A nullable without a value gets the same last-entry fallback; an empty array
                // gives null.
                return messages.LastOrDefault();
            }
        }

        #endregion 取number對應循序
    }
}

/*
 * Reads appSettings values converted to a requested type and memoizes each successful conversion
 * in a process-wide concurrent dictionary keyed by setting name. Lookups check the cache first,
 * then read ConfigurationManager.AppSettings, convert with Reflector.ConvertValue and store the
 * result. A missing or blank value is never cached; it yields a default or an exception, depending
 * on the overload.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;

namespace System
{
    public class ConfigHelper
    {
        #region AppSettings

        static ConcurrentDictionary<string, object> _appSettings = new ConcurrentDictionary<string, object>();

        public static string GetAppSetting(string key)
        {
            return GetAppSetting<string>(key);
        }

        public static T GetAppSetting<T>(string key)
        {
            object result;
            // A hit counts only when the cached object is already a T. A null, or the same key
            // cached as another type, falls through to a fresh read that overwrites the entry.
            if (_appSettings.TryGetValue(key, out result) && result is T)
            {
                return (T)result;
            }

            T value;
            if (TryGetAppSetting(key, out value))
            {
                return value;
            }

            // Reached when the setting is missing, empty or whitespace; the message includes the
            // key.
            throw new NullReferenceException(string.Format("找不到指定的AppSetting key ：[{0}]", key));
        }

        public static T GetAppSetting<T>(string key, T defaultValue)
        {
            object result;
            if (_appSettings.TryGetValue(key, out result) && result is T)
            {
                return (T)result;
            }

            T value;
            if (TryGetAppSetting(key, out value))
            {
                return value;
            }

            // Blank or missing settings return defaultValue without caching, so each such call
            // reads the configuration again.
            return defaultValue;
        }

        static bool TryGetAppSetting<T>(string key, out T result)
        {
            string value = ConfigurationManager.AppSettings[key];

            if (!string.IsNullOrWhiteSpace(value))
            {
                result = Reflector.ConvertValue<T>(value);

                _appSettings[key] = result;
                return true;
            }

            result = default(T);
            return false;
        }


        #endregion

    }
}

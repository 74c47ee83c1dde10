/*
 * Static front for caching that forwards every get, set and remove to one lazily created
 * ICacheProvider, but only while IsEnable is true. The flag starts from the CacheEnabled app
 * setting and can be changed at runtime. While it is false, reads return null or default(T) and
 * writes and removals do nothing, so callers must be ready to rebuild a value on a miss.
 */
using System.Configuration;
using System.Provider.Caching;
using System.Text.RegularExpressions;

namespace System
{
    /// <summary>
    /// <para>快取管理，要使用快取<see cref="Cacher"/>需設定如下：</para>
    /// <para>1.於appSettings 區段設定CacheEnabled</para>
    /// </summary>
    public static class Cacher
    {
        /// <summary>
        /// <para>appSettings 區段設定CacheEnabled，來啟用或停用快取</para>
        /// </summary>
        public static bool IsEnable { get; set; }

        static Cacher()
        {
            // The match is case-insensitive: a value starting with "true" or ending with "1"
            // enables caching, so "True" and "1" both do. A missing setting becomes "" and leaves
            // caching off.
            IsEnable = Regex.IsMatch(ConfigurationManager.AppSettings["CacheEnabled"] ?? "", @"(?i:^true|1$)");
        }

        /// <summary>
        /// Filled on the first use of Provider and reused afterwards.
        /// </summary>
        static ICacheProvider provider;

        /// <summary>
        ///  取得操作快取 <see cref="ICacheProvider"/>
        /// </summary>
        /// <value>操作快取</value>
        public static ICacheProvider Provider
        {
            get
            {
                if (provider == null)
                {
                    // An ICacheProvider registered with Ioc wins; otherwise SampleCacheProvider is
                    // used. The choice is made once, so a registration added after the first
                    // access has no effect.
                    if (Ioc.Exist<ICacheProvider>() == true)
                    {
                        provider = Ioc.New<ICacheProvider>();
                    }
                    else
                    {
                        provider = new SampleCacheProvider();
                    }
                }
                return provider;
            }
        }

        /// <summary>
        /// 取得指定資訊的快取
        /// </summary>
        /// <param name="cacheId">快取Id</param>
        /// <returns>物件</returns>
        public static object GetCache(string cacheId)
        {
            if (IsEnable == false)
                return null;
            return Provider.GetCache(cacheId);
        }


        /// <summary>
        /// 取得指定Id的快取
        /// </summary>
        /// <typeparam name="T">型別</typeparam>
        /// <param name="cacheId">快取Id</param>
        /// <returns>指定型別物件</returns>
        public static T GetCache<T>(string cacheId)
        {
            // Returns default(T) when disabled, for example 0 for int, which a caller cannot tell
            // apart from a cached 0.
            if (IsEnable == false)
                return default(T);
            return Provider.GetCache<T>(cacheId);
        }

        /// <summary>
        /// 設定指定快取
        /// </summary>
        /// <param name="cacheId">快取紀錄Id</param>
        /// <param name="value">快取內容</param>
        public static void SetCache(string cacheId, object value)
        {
            if (IsEnable == false)
                return;
            // This overload always keeps entries for 60 seconds and, unlike the other two set
            // overloads, passes null values on to the provider.
            Provider.SetCache(cacheId, value, 60);
        }

        /// <summary>
        /// 設定指定快取
        /// </summary>
        /// <param name="cacheId">快取紀錄Id</param>
        /// <param name="value">快取內容</param>
        /// <param name="expireSeconds">快取存留秒數, 0 為永久存留</param>
        public static void SetCache(string cacheId, object value, int expireSeconds)
        {
            if (IsEnable == false)
                return;
            // Null values are dropped here instead of being stored.
            if (value == null)
                return;
            Provider.SetCache(cacheId, value, expireSeconds);
        }

        /// <summary>
        /// 設定指定快取
        /// </summary>
        /// <param name="cacheId">快取紀錄Id</param>
        /// <param name="value">快取內容</param>
        /// <param name="expire"><see cref="DateTime"/>，到達該時間後快取失效</param>
        public static void SetCache(string cacheId, object value, DateTime expire)
        {
            if (IsEnable == false)
                return;
            if (value == null)
                return;
            Provider.SetCache(cacheId, value, expire);
        }

        /// <summary>
        /// 移除指定Id的快取
        /// </summary>
        /// <param name="cacheId">快取紀錄Id</param>
        public static void Remove(string cacheId)
        {
            if (IsEnable == false)
                return;
            Provider.Remove(cacheId);
        }

        /// <summary>
        /// 代表移除所有快取
        /// </summary>
        public static void RemoveAll()
        {
            if (IsEnable == false)
                return;
            Provider.RemoveAll();
        }

    }
}

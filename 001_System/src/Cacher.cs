/*
 * Gates every cache read, write and removal behind a flag read once from the CacheEnabled app
 * setting, and forwards the calls to one shared ICacheProvider. The provider comes from Ioc when
 * an ICacheProvider is registered there, or is a SampleCacheProvider otherwise, and is created on
 * first use. When the flag is off, reads return null or default(T) so callers fall back to loading
 * the data themselves, and writes and removals do nothing.
 */
using System.Configuration;
using System.Provider.Caching;
using System.Text.RegularExpressions;

namespace System
{
    public static class Cacher
    {
        // 判斷 Web.Config, AppSettings CacheEnabled true 或 1
        public static bool IsEnable { get; set; }

        /// <summary>
        /// Backing field for Provider; stays null until the first access to Provider.
        /// </summary>
        private static ICacheProvider provider;

        public static ICacheProvider Provider
        {
            get
            {
                // Resolved once and then reused for all later calls; the Ioc registration is only
                // consulted on that first access.
                if (provider == null)
                {
                    if (Ioc.Exist<ICacheProvider>())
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

        static Cacher()
        {
            // Case-insensitive regex test of the setting; a missing key becomes an empty string,
            // which does not match, so caching defaults to off.
            IsEnable = Regex.IsMatch(ConfigurationManager.AppSettings["CacheEnabled"] ?? "", "(?i:^true|1$)");
        }

        #region 唯讀
        /// <summary>
        /// 透過編號來取得快取資料
        /// </summary>
        /// <param name="cacheId">快取編號，唯一</param>
        /// <returns>遇到超過時間、或沒有快取資料一律回傳 null</returns>
        public static object GetCache(string cacheId)
        {
            if (!IsEnable)
            {
                // 直接回傳 Null ，這樣外圍讀取快取時就會重新讀取
                return null;
            }
            return Provider.GetCache(cacheId);
        }


        /// <summary>
        /// 透過編號來取得快取資料
        /// </summary>
        /// <param name="cacheId">快取編號，唯一</param>
        /// <returns>遇到超過時間、或沒有快取資料一律回傳 null</returns>
        public static T GetCache<T>(string cacheId)
        {
            // With caching off this is null for reference types and the zero value for value
            // types, e.g. 0 for int.
            if (!IsEnable)
            {
                // 直接回傳 Null ，這樣外圍讀取快取時就會重新讀取
                return default(T);
            }

            return Provider.GetCache<T>(cacheId);
        }

        #endregion

        #region 新增

        /// <summary>
        /// 新增或儲存快取，內內設時間為 60 秒
        /// </summary>
        /// <param name="cacheId">快取編號，唯一</param>
        /// <param name="value">目標靜態集合</param>
        public static void SetCache(string cacheId, object value)
        {
            if (!IsEnable)
            {
                return;
            }
            // Fixed lifetime of 60 seconds from now.
            Provider.SetCache(cacheId, value, 60);
        }


        /// <summary>
        /// 新增或儲存快取
        /// </summary>
        /// <param name="cacheId">快取編號，唯一</param>
        /// <param name="value">目標靜態集合</param>
        /// <param name="expireSeconds">過期時間距離目前時間 expireTime 秒</param>
        public static void SetCache(string cacheId, object value, int expireSeconds)
        {
            if (!IsEnable)
            {
                return;
            }

            // A null value is ignored rather than stored, so any existing entry under cacheId is
            // left unchanged.
            if (value == null)
                return;

            Provider.SetCache(cacheId, value, expireSeconds);
        }

        /// <summary>
        /// 新增或儲存快取
        /// </summary>
        /// <param name="cacheId">快取編號，唯一</param>
        /// <param name="value">目標靜態集合</param>
        /// <param name="expire">過期時間</param>
        public static void SetCache(string cacheId, object value, DateTime expire)
        {
            if (!IsEnable)
            {
                return;
            }

            if (value == null)
                return;

            // Passes the expiry moment itself to the provider instead of a number of seconds.
            Provider.SetCache(cacheId, value, expire);
        }
        #endregion

        #region 移除
        /// <summary>
        /// 移除指定名稱快取
        /// </summary>
        public static void Remove(string cacheId)
        {
            if (!IsEnable)
            {
                return;
            }

            // With caching off, entries stored earlier while it was on remain in the provider.
            Provider.Remove(cacheId);
        }

        /// <summary>
        /// 移除所有快取
        /// </summary>
        public static void RemoveAll()
        {
            if (!IsEnable)
            {
                return;
            }

            // Clears the whole shared provider, affecting every caller that goes through Cacher.
            Provider.RemoveAll();
        }
        #endregion
    }
}

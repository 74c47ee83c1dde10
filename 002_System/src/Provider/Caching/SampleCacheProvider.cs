/*
 * Implements ICacheProvider on top of MemoryCache.Default, so every instance shares one
 * process-wide cache.
 */
using System.Runtime.Caching;

namespace System.Provider.Caching
{
    public class SampleCacheProvider : ICacheProvider
    {
        public object GetCache(string cacheId)
        {
            return MemoryCache.Default[cacheId];
        }

        public T GetCache<T>(string cacheId)
        {
            var value = MemoryCache.Default[cacheId];
            // A missing key gives default(T); a stored value of another type throws
            // InvalidCastException.
            return value == null ? default(T) : (T)value;
        }

        public void SetCache(string cacheId, object value, int expireSecounds = 60)
        {
            var policy = new CacheItemPolicy();
            // Uses sliding expiration: with the default 60 seconds, an entry lives until a minute
            // passes without it being read. Set replaces any entry under the same key.
            policy.SlidingExpiration = TimeSpan.FromSeconds(expireSecounds);

            MemoryCache.Default.Set(cacheId, value, policy);
        }

        public void SetCache(string cacheId, object value, DateTime expire)
        {
            // Uses absolute expiry. A Local or Unspecified DateTime is taken as local time, and a
            // Utc one as UTC.
            MemoryCache.Default.Set(cacheId, value, new DateTimeOffset(expire));
        }

        public void Remove(string cacheId)
        {
            MemoryCache.Default.Remove(cacheId);
        }

        public void RemoveAll()
        {
            // Clears every entry in the default cache, including entries added by other code that
            // uses MemoryCache.Default.
            foreach (var item in MemoryCache.Default)
            {
                MemoryCache.Default.Remove(item.Key);
            }
        }
    }
}

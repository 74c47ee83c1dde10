/*
 * Contract for the store behind Cacher: read an entry, add or replace one with a sliding number of
 * seconds or an absolute expiry, and remove one or all entries.
 */
using System;

namespace System.Provider.Caching
{
    public interface ICacheProvider
    {
        object GetCache(string cacheId);

        T GetCache<T>(string cacheId);

        void SetCache(string cacheId, object value, int expireSecounds = 60);

        void SetCache(string cacheId, object value, DateTime expire);

        void Remove(string cacheId);

        void RemoveAll();
    }
}

using System;

namespace Hammock.Caching
{
    /// <summary>
    /// Defines the behavior of a Cache.
    /// </summary>
    public interface ICache
    {
        /// <summary>
        /// Adds a new item to the cache with no expiration.
        /// </summary>
        void Insert(string key, object value);

        /// <summary>
        /// Adds a new item to the cache with absolute expiration.
        /// </summary>
        void Insert(string key, object value, DateTime absoluteExpiration);

        /// <summary>
        /// Adds a new item to the cache with sliding expiration.
        /// </summary>
        void Insert(string key, object value, TimeSpan slidingExpiration);

        /// <summary>
        /// Retrieves the value from the Cache by its key.
        /// </summary>
        T Get<T>(string key);

        /// <summary>
        /// Removes the cache entry whose key is <paramref name="key"/>.
        /// </summary>
        /// <param name="key"></param>
        void Remove(string key);
    }
}

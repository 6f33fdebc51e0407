/*
 * Keeps the last result of each keyed asynchronous call in memory and hands it out on later
 * requests, while a fresh call runs in the background to replace it. The first request for a key
 * waits for the call itself. Later requests, until Clear, return the stored value at once. Reads,
 * writes and clearing all take the one lock, so background refreshes and Clear never touch the
 * dictionary at the same time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;

namespace TortaTor.BusinessLogic.Code
{
    internal class Cache
    {
        /// <summary>
        /// Values are stored as object so one cache can hold results of different types. Each key
        /// must therefore always be requested with the same T.
        /// </summary>
        private readonly Dictionary<string, object> _dictionary;
        private readonly object _lock = new object();

        public Cache()
        {
            _dictionary = new Dictionary<string, object>();
        }

        public Task<T> GetAndCacheNew<T>(Func<Task<T>> call, string key) where T : class
        {
            // The dictionary is read under the same lock that background refreshes write under.
            object cached;
            bool hit;
            lock (_lock)
            {
                hit = _dictionary.TryGetValue(key, out cached);
            }

            if (hit)
            {
                Log.Debug("Cache hit for {key}", key);
                
                // The refresh is not awaited: the caller gets the old value now, and the next
                // request sees whatever this call stores. A failing refresh is logged here and
                // never reaches the caller, and the old value stays in place.
                Task.Run(async () =>
                         {
                             try
                             {
                                 await CacheCall(call, key).ConfigureAwait(false);
                             }
                             catch (Exception e)
                             {
                                 Log.Error(e, "Saving {key} to cache failed", key);
                             }
                         });

                // If the stored object is not a T, the as cast yields null instead of throwing.
                return Task.FromResult(cached as T);
            }

            return CacheCall(call, key);
        }

        private async Task<T> CacheCall<T>(Func<Task<T>> call, string key)
        {
            T res;

            try
            {
                res = await call().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Error(e, "Saving {key} to cache failed", key);
                // Rethrowing before the lock leaves any earlier value for the key untouched. On a
                // miss, the caller's task faults.
                throw;
            }

            lock (_lock)
            {
                Log.Debug("Caching {key} done", key);
                // A null result is stored too, and TryGetValue then reports a hit that returns
                // null.
                _dictionary[key] = res;
            }

            return res;
        }

        /// <summary>
        /// Clears under the lock; a refresh that is still running can repopulate the cache
        /// afterwards.
        /// </summary>
        public void Clear()
        {
            lock (_lock)
            {
                _dictionary.Clear();
            }
        }
    }
}

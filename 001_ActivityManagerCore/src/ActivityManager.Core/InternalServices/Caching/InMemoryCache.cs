/*
 * Keeps values in a thread-safe dictionary by key, building one through an async factory on a
 * miss; a null factory result is returned but never stored, so the next GetOrAdd runs the factory
 * again.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace ActivityManager.Core.InternalServices.Caching
{
    /// <summary>Values kept in memory by key; a factory that gives nothing adds nothing.</summary>
    public class InMemoryCache<T> : IInMemoryCache<T>
    {
        private readonly ConcurrentDictionary<string, T> _items = new ConcurrentDictionary<string, T>();

        public Task<T> Get(string key)
        {
            // On a miss TryGetValue leaves value at default(T), so Get returns null or zero rather
            // than throwing.
            _items.TryGetValue(key, out var value);
            return Task.FromResult(value);
        }

        public async Task<T> GetOrAdd(string key, Func<string, Task<T>> addFactory)
        {
            if (_items.TryGetValue(key, out var value))
                return value;
            return await Add(key, addFactory);
        }

        /// <summary>
        /// Add always runs the factory and overwrites any value already stored under the key.
        /// </summary>
        public async Task<T> Add(string key, Func<string, Task<T>> addFactory)
        {
            var value = await addFactory(key);
            if (value != null)
                _items[key] = value;
            return value;
        }

        public void Reset() => _items.Clear();
    }
}

using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace ActivityManager.Core.InternalServices.Caching
{
    /// <summary>Values kept in memory by key; a factory that gives nothing adds nothing.</summary>
    public class InMemoryCache<t> : IInMemoryCache<t>
    {
        private readonly ConcurrentDictionary<string, t> _items = new ConcurrentDictionary<string, t>();

        public Task<t> Get(string key)
        {
            _items.TryGetValue(key, out var value);
            return Task.FromResult(value);
        }

        public async Task<t> GetOrAdd(string key, Func<string, Task<t>> addFactory)
        {
            if (_items.TryGetValue(key, out var value))
                return value;
            return await Add(key, addFactory);
        }

        public async Task<t> Add(string key, Func<string, Task<t>> addFactory)
        {
            var value = await addFactory(key);
            if (value != null)
                _items[key] = value;
            return value;
        }

        public void Reset() => _items.Clear();
    }
}

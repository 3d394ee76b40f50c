// Stand-in for Xamarin.Forms' Application and ResourceDictionary: the app's resources by key.
using System.Collections;
using System.Collections.Generic;

namespace Xamarin.Forms
{
    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ICollection<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();

        public object this[string key]
        {
            get
            {
                if (TryGetValue(key, out var value))
                    return value;
                throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            }
            set => _values[key] = value;
        }

        public void Add(string key, object value) => _values[key] = value;

        public bool ContainsKey(string key) => TryGetValue(key, out _);

        public bool TryGetValue(string key, out object value)
        {
            if (_values.TryGetValue(key, out value))
                return true;
            foreach (var merged in MergedDictionaries)
                if (merged.TryGetValue(key, out value))
                    return true;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
    }
}

using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ActivityManager.Core.Helpers
{
    /// <summary>A list of items under a key, for grouped lists.</summary>
    public class ObservableGroup<TKey, TItem> : ObservableCollection<TItem>
    {
        public ObservableGroup(TKey key, IEnumerable<TItem> items) : base(items)
        {
            Key = key;
        }

        public TKey Key { get; }
    }
}

/*
 * Subscribes to each item's PropertyChanged as it enters and unsubscribes as it leaves, so an
 * item's property change is raised as a Replace at that item's index and bound lists redraw the
 * row.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ActivityManager.Core.Models
{
    /// <summary>An ObservableCollection that also reports a change when a property of one of its items changes.</summary>
    public class TrulyObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public TrulyObservableCollection()
        {
            // Hooking its own CollectionChanged sends every add, remove and replace through
            // ItemsChanged.
            CollectionChanged += ItemsChanged;
        }

        /// <summary>
        /// Items are added one at a time after this() so each raises CollectionChanged and gets
        /// subscribed.
        /// </summary>
        public TrulyObservableCollection(IEnumerable<T> items) : this()
        {
            foreach (var item in items)
                Add(item);
        }

        /// <summary>
        /// Clear raises a Reset with no OldItems, so ItemsChanged could not unsubscribe; handlers
        /// are detached here first.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (INotifyPropertyChanged item in this)
                item.PropertyChanged -= ItemPropertyChanged;
            base.ClearItems();
        }

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (INotifyPropertyChanged item in e.NewItems)
                    item.PropertyChanged += ItemPropertyChanged;
            if (e.OldItems != null)
                foreach (INotifyPropertyChanged item in e.OldItems)
                    item.PropertyChanged -= ItemPropertyChanged;
        }

        void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An item already removed gives -1, and nothing is raised.
            var index = IndexOf((T)sender);
            if (index >= 0)
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, index));
        }
    }
}

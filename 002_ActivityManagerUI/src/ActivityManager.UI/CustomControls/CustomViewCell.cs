/*
 * A list cell that, when tapped, passes the parent ListView's selected item to whoever subscribed
 * to ItemSelectedEvent.
 */
using System;

using Xamarin.Forms;
namespace ActivityManager.UI.CustomControls
{
    public class CustomViewCell:ViewCell
    {
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelectedEvent;
        public event EventHandler<SelectedItemChangedEventArgs> ItemDeselectedEvent;

        protected override void OnTapped()
        {
            base.OnTapped();
            // If the parent is not a ListView, list is null and the event carries a null item.
            var list = this.Parent as ListView;
            var currentItem = list?.SelectedItem;

            // The event is raised only when it has a subscriber.
            if(ItemSelectedEvent != null)
                ItemSelectedEvent(this, new SelectedItemChangedEventArgs(currentItem));
        }
    }
}

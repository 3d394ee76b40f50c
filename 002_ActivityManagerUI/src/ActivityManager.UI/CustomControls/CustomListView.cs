using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>The app's list (its platform renderer draws it without the native highlight); ScrollBack takes it back to its first item.</summary>
    public class CustomListView : ListView
    {
        public static readonly BindableProperty ScrollBackProperty =
            BindableProperty.Create(nameof(ScrollBack), typeof(bool), typeof(CustomListView), false);

        public bool ScrollBack { get => (bool)GetValue(ScrollBackProperty); set => SetValue(ScrollBackProperty, value); }
    }
}

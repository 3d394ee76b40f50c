using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>A scroll view that goes back to its top each time ScrollBack changes.</summary>
    public class CustomScrollView : ScrollView
    {
        public static readonly BindableProperty ScrollBackProperty =
            BindableProperty.Create(nameof(ScrollBack), typeof(bool), typeof(CustomScrollView), false,
                propertyChanged: async (bindable, oldValue, newValue) => await ((CustomScrollView)bindable).ScrollToAsync(0, 0, false));

        public bool ScrollBack { get => (bool)GetValue(ScrollBackProperty); set => SetValue(ScrollBackProperty, value); }
    }
}

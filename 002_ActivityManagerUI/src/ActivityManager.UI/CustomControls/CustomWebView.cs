using System;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>A web view whose page can call back into the app (its platform renderer bridges the page's script).</summary>
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty HasNavigationCompletedProperty =
            BindableProperty.Create(nameof(HasNavigationCompleted), typeof(bool), typeof(CustomWebView), false, BindingMode.TwoWay);

        private Action<string> _action;

        public CustomWebView()
        {
            Navigated += (sender, e) => HasNavigationCompleted = true;
        }

        /// <summary>Whether the page has finished loading.</summary>
        public bool HasNavigationCompleted
        {
            get => (bool)GetValue(HasNavigationCompletedProperty);
            set => SetValue(HasNavigationCompletedProperty, value);
        }

        public void RegisterAction(Action<string> callback) => _action = callback;

        public void Cleanup() => _action = null;

        /// <summary>The page's script calls the app with its data.</summary>
        public void InvokeAction(string data) => _action?.Invoke(data);
    }
}

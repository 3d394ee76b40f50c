using System;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>A web view whose page can call back into the app (its platform renderer bridges the page's script).</summary>
    public class CustomWebView : WebView
    {
        private Action<string> _action;

        public void RegisterAction(Action<string> callback) => _action = callback;

        public void Cleanup() => _action = null;

        /// <summary>The page's script calls the app with its data.</summary>
        public void InvokeAction(string data) => _action?.Invoke(data);
    }
}

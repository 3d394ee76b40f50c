// Stand-in for Xamarin.Forms' event argument and source types that view models receive.
using System;

namespace Xamarin.Forms
{
    [Flags]
    public enum SwipeDirection { Right = 1, Left = 2, Up = 4, Down = 8 }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue)
        {
            OldTextValue = oldTextValue;
            NewTextValue = newTextValue;
        }

        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    /// <summary>
    /// Unlike Xamarin.Forms, where WebViewSource is abstract and also converts from a Uri, this one
    /// is concrete and converts only from a string.
    /// </summary>
    public class WebViewSource
    {
        public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };
    }

    public class UrlWebViewSource : WebViewSource
    {
        public string Url { get; set; }
        public override string ToString() => Url;
    }

    public enum WebNavigationEvent { Back = 1, Forward, NewPage, Refresh }

    public class WebNavigatingEventArgs : EventArgs
    {
        public WebNavigatingEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url)
        {
            NavigationEvent = navigationEvent;
            Source = source;
            Url = url;
        }

        public WebNavigationEvent NavigationEvent { get; }
        public WebViewSource Source { get; }
        public string Url { get; }
        public bool Cancel { get; set; }
    }
}

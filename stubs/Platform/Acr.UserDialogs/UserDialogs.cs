// Stand-in for Acr.UserDialogs: dialogs and toasts print what they show.
using System;
using System.Drawing;

namespace Acr.UserDialogs
{
    public enum ToastPosition { Top, Bottom }

    public class ToastConfig
    {
        public ToastConfig(string message) { Message = message; }

        public string Message { get; set; }
        public Color? BackgroundColor { get; set; }
        public Color? MessageTextColor { get; set; }
        public ToastPosition Position { get; set; } = ToastPosition.Bottom;
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);

        public ToastConfig SetBackgroundColor(Color color) { BackgroundColor = color; return this; }
        public ToastConfig SetMessageTextColor(Color color) { MessageTextColor = color; return this; }
        public ToastConfig SetPosition(ToastPosition position) { Position = position; return this; }
        public ToastConfig SetDuration(TimeSpan duration) { Duration = duration; return this; }
    }

    public interface IUserDialogs
    {
        IDisposable Toast(ToastConfig config);
        IDisposable Toast(string message, TimeSpan? dismissTimer = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new ConsoleUserDialogs();
    }

    public partial class ConsoleUserDialogs : IUserDialogs
    {
        /// <summary>What the dialogs showed, newest last.</summary>
        public System.Collections.Generic.List<string> Shown { get; } = new System.Collections.Generic.List<string>();

        protected void Show(string text)
        {
            lock (Shown)
                Shown.Add(text);
            Console.WriteLine(text);
        }

        public IDisposable Toast(ToastConfig config)
        {
            Show($"[toast] {config.Message}");
            return new Disposable();
        }

        public IDisposable Toast(string message, TimeSpan? dismissTimer = null) => Toast(new ToastConfig(message));

        class Disposable : IDisposable { public void Dispose() { } }
    }
}

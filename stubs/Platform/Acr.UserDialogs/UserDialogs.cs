// Stand-in for Acr.UserDialogs: dialogs, loading indicators and toasts print what they show. An
// answer (confirm, action sheet) comes from a queue that the host or a test's own call fills; with
// none queued a confirm answers OK and an action sheet answers its cancel button.
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum ToastPosition { Top, Bottom }

    public enum MaskType { None, Clear, Black, Gradient }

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
        public ToastConfig SetDuration(int millis) { Duration = TimeSpan.FromMilliseconds(millis); return this; }
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public Action OnAction { get; set; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public Action<bool> OnAction { get; set; }
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        int PercentComplete { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        IDisposable Alert(AlertConfig config);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        IDisposable Toast(ToastConfig config);
        IDisposable Toast(string message, TimeSpan? dismissTimer = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new ConsoleUserDialogs();
    }

    public class ConsoleUserDialogs : IUserDialogs
    {
        readonly Queue<string> _answers = new Queue<string>();

        /// <summary>What the dialogs showed, newest last.</summary>
        public List<string> Shown { get; } = new List<string>();

        /// <summary>The answer the next confirm or action sheet gives: a button's text, or "OK"/"Cancel".</summary>
        public void QueueAnswer(string answer)
        {
            lock (_answers)
                _answers.Enqueue(answer);
        }

        string NextAnswer()
        {
            lock (_answers)
                return _answers.Count > 0 ? _answers.Dequeue() : null;
        }

        protected void Show(string text)
        {
            lock (Shown)
                Shown.Add(text);
            Console.WriteLine(text);
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            Show($"[alert] {(string.IsNullOrEmpty(title) ? "" : title + ": ")}{message}");
            return new Disposable();
        }

        public IDisposable Alert(AlertConfig config)
        {
            // OnAction runs as soon as the alert prints, whereas the library runs it when the user
            // dismisses the alert.
            var shown = Alert(config.Message, config.Title, config.OkText);
            config.OnAction?.Invoke();
            return shown;
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            // Completes at once; the library's task completes when the alert is dismissed.
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            // The cancellation token is never read, so a confirm cannot be cancelled as the
            // library allows.
            var answer = NextAnswer();
            var ok = answer == null || answer == config.OkText || string.Equals(answer, "OK", StringComparison.OrdinalIgnoreCase);
            Show($"[confirm] {config.Title}: {config.Message} -> {(ok ? config.OkText : config.CancelText)}");
            config.OnAction?.Invoke(ok);
            return Task.FromResult(ok);
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null) =>
            ConfirmAsync(new ConfirmConfig { Message = message, Title = title, OkText = okText ?? "Ok", CancelText = cancelText ?? "Cancel" }, cancelToken);

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            // the user can only choose a button the sheet shows
            var answer = NextAnswer();
            if (answer != destructive && !(buttons ?? new string[0]).Contains(answer))
                answer = cancel;
            Show($"[action sheet] {title}: {string.Join(" | ", buttons ?? new string[0])} -> {answer}");
            return Task.FromResult(answer);
        }

        // The overlay that is up: the phone shows one at a time, the last one shown.
        ProgressDialog _overlay;
        // The dialog that ShowLoading put up, which HideLoading takes down.
        IProgressDialog _loading;

        /// <summary>Whether a loading overlay is up.</summary>
        public bool IsLoading => _overlay != null;

        public void ShowLoading(string title = null, MaskType? maskType = null) => _loading = Loading(title);

        public void HideLoading() => _loading?.Hide();

        /// <summary>
        /// onCancel, the cancel text and the mask type are ignored here, so no cancel button is
        /// shown or can fire, unlike in the library.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ProgressDialog(this) { Title = title };
            if (show)
                dialog.Show();
            return dialog;
        }

        /// <summary>
        /// Progress is only a loading overlay here: PercentComplete is stored but never shown,
        /// while the library displays it.
        /// </summary>
        public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null) =>
            Loading(title, onCancel, cancelText, show, maskType);

        public IDisposable Toast(ToastConfig config)
        {
            Show($"[toast] {config.Message}");
            return new Disposable();
        }

        /// <summary>
        /// The dismiss timer is dropped, and the config's colours and position are never shown; the
        /// library applies them.
        /// </summary>
        public IDisposable Toast(string message, TimeSpan? dismissTimer = null) => Toast(new ToastConfig(message));

        class Disposable : IDisposable { public void Dispose() { } }

        class ProgressDialog : IProgressDialog
        {
            readonly ConsoleUserDialogs _owner;
            public ProgressDialog(ConsoleUserDialogs owner) { _owner = owner; }
            public string Title { get; set; }
            public int PercentComplete { get; set; }
            public bool IsShowing { get; private set; }
            public void Show() { IsShowing = true; _owner._overlay = this; _owner.Show($"[loading] {Title}"); }
            public void Hide() { IsShowing = false; Interlocked.CompareExchange(ref _owner._overlay, null, this); }
            public void Dispose() => Hide();
        }
    }
}

// Stand-in for the phone's main (UI) thread: one thread runs the queued UI work in order, with its
// own SynchronizationContext so awaits resume on it, as on the device.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public static class UiThread
    {
        static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        static readonly Thread Thread;
        static int _pending;

        sealed class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
            // An async void handler started on the UI thread counts as UI work until it has finished.
            public override void OperationStarted() => Interlocked.Increment(ref _pending);
            public override void OperationCompleted() => Interlocked.Decrement(ref _pending);
        }

        static UiThread()
        {
            Thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new Context());
                foreach (var work in Queue.GetConsumingEnumerable())
                {
                    try { work(); }
                    catch (Exception e) { Console.Error.WriteLine($"UI thread: {e}"); }
                    finally { Interlocked.Decrement(ref _pending); }
                }
            }) { IsBackground = true, Name = "UI" };
            Thread.Start();
        }

        public static bool IsUiThread => Thread.CurrentThread == Thread;

        /// <summary>Whether UI work is queued or running, an async handler started on the UI thread included.</summary>
        public static bool IsBusy => Volatile.Read(ref _pending) > 0;

        public static void Enqueue(Action action)
        {
            Interlocked.Increment(ref _pending);
            Queue.Add(action);
        }

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public static void Invoke(Action action)
        {
            if (IsUiThread) { action(); return; }
            var done = new TaskCompletionSource<bool>();
            Enqueue(() => { try { action(); done.SetResult(true); } catch (Exception e) { done.SetException(e); } });
            done.Task.GetAwaiter().GetResult();
        }

        public static T Invoke<T>(Func<T> func)
        {
            var result = default(T);
            Invoke(() => { result = func(); });
            return result;
        }

        /// <summary>Runs the work on the UI thread (at once when already on it); the task completes when the work has.</summary>
        public static Task<T> InvokeAsync<T>(Func<Task<T>> func)
        {
            if (IsUiThread)
                return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Enqueue(async () =>
            {
                try { done.SetResult(await func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        public static Task InvokeAsync(Func<Task> func) => InvokeAsync(async () => { await func(); return true; });
    }
}

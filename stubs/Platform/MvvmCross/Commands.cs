// Stand-in for MvvmCross.Commands: synchronous and asynchronous commands with CanExecute.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Base
{
    /// <summary>The app's work in flight (commands, view model start-up), so the host knows when the screen has settled.</summary>
    public static class MvxBusy
    {
        static int _count;

        static int _waiting;

        public static bool IsBusy => Volatile.Read(ref _count) - Volatile.Read(ref _waiting) > 0;

        /// <summary>A task that waits for the user (a page opened for a result) does not count as busy.</summary>
        public static async Task<T> WaitingForUser<T>(Task<T> task)
        {
            Interlocked.Increment(ref _waiting);
            try { return await task; }
            finally { Interlocked.Decrement(ref _waiting); }
        }

        public static Task Track(Task task)
        {
            if (task.IsCompleted)
                return task;
            Interlocked.Increment(ref _count);
            task.ContinueWith(_ => Interlocked.Decrement(ref _count), TaskContinuationOptions.ExecuteSynchronously);
            return task;
        }
    }
}

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public interface IMvxCommand<T> : IMvxCommand
    {
        void Execute(T parameter);
        bool CanExecute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public interface IMvxAsyncCommand<T> : IMvxCommand<T>
    {
        Task ExecuteAsync(T parameter = default);
    }

    public abstract class MvxCommandBase
    {
        public event EventHandler CanExecuteChanged;
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        protected static T Cast<T>(object parameter) => parameter is T t ? t : default;

        // Not an async void: the command's task is tracked by MvxBusy, which lets a page opened for a result wait for the user.
        protected static void Observe(Task task) =>
            task.ContinueWith(t => Console.Error.WriteLine($"Command failed: {t.Exception.InnerException}"), TaskContinuationOptions.OnlyOnFaulted);
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        readonly Action _execute;
        readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => CanExecute();
        public bool CanExecute() => _canExecute == null || _canExecute();
        public void Execute(object parameter) => Execute();
        public void Execute() { if (CanExecute()) _execute(); }
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        readonly Action<T> _execute;
        readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => CanExecute(Cast<T>(parameter));
        public bool CanExecute() => CanExecute(default(T));
        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);
        public void Execute(object parameter) => Execute(Cast<T>(parameter));
        public void Execute() => Execute(default(T));
        public void Execute(T parameter) { if (CanExecute(parameter)) _execute(parameter); }
    }

    public class MvxAsyncCommand : MvxCommandBase, IMvxAsyncCommand
    {
        readonly Func<Task> _execute;
        readonly Func<bool> _canExecute;

        /// <summary>
        /// The stub ignores allowConcurrentExecutions. A second run can start while one is still in
        /// flight, and CanExecute stays true meanwhile, whereas MvvmCross by default reports
        /// CanExecute as false until the running task ends.
        /// </summary>
        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => CanExecute();
        public bool CanExecute() => _canExecute == null || _canExecute();
        /// <summary>As ICommand: starts the work and returns, as MvvmCross does.</summary>
        public void Execute(object parameter) => Observe(ExecuteAsync(parameter));
        public void Execute() => Execute(null);
        public Task ExecuteAsync(object parameter = null) => CanExecute() ? MvvmCross.Base.MvxBusy.Track(_execute()) : Task.CompletedTask;
    }

    public class MvxAsyncCommand<T> : MvxCommandBase, IMvxAsyncCommand<T>
    {
        readonly Func<T, Task> _execute;
        readonly Func<T, bool> _canExecute;

        /// <summary>
        /// As with the untyped command, overlapping runs are not blocked here, whatever
        /// allowConcurrentExecutions says.
        /// </summary>
        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => CanExecute(Cast<T>(parameter));
        public bool CanExecute() => CanExecute(default(T));
        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);
        public void Execute(object parameter) => Observe(ExecuteAsync(Cast<T>(parameter)));
        public void Execute() => Execute(null);
        public void Execute(T parameter) => Observe(ExecuteAsync(parameter));
        public Task ExecuteAsync(T parameter = default) => CanExecute(parameter) ? MvvmCross.Base.MvxBusy.Track(_execute(parameter)) : Task.CompletedTask;
    }
}

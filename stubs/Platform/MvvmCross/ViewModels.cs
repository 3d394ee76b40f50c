// Stand-in for MvvmCross.ViewModels (7.x): view models with property change notification and the
// lifecycle the navigation service drives (Init by reflection, Prepare, Initialize, View* events).
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is raised synchronously on the calling thread and a completed task comes back,
        /// while MvvmCross by default marshals it to the UI thread and returns that dispatch.
        /// </summary>
        public Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));
            return Task.CompletedTask;
        }

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body as MemberExpression ?? (property.Body as UnaryExpression)?.Operand as MemberExpression;
            return RaisePropertyChanged(body?.Member.Name ?? string.Empty);
        }

        public Task RaiseAllPropertiesChanged() => RaisePropertyChanged(string.Empty);

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    public interface IMvxViewModel
    {
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void ViewDestroy(bool viewFinishing = true);
        void Prepare();
        Task Initialize();
        MvxNotifyTask InitializeTask { get; set; }
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void ViewCreated() { }
        public virtual void ViewAppearing() { }
        public virtual void ViewAppeared() { }
        public virtual void ViewDisappearing() { }
        public virtual void ViewDisappeared() { }
        public virtual void ViewDestroy(bool viewFinishing = true) { }
        public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;
        public MvxNotifyTask InitializeTask { get; set; }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModel<TParameter, TResult> : MvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted)
                CloseCompletionSource.TrySetCanceled();
            base.ViewDestroy(viewFinishing);
        }
    }

    /// <summary>A task started without being awaited; its failure is kept rather than lost.</summary>
    public sealed class MvxNotifyTask
    {
        MvxNotifyTask(Task task)
        {
            Task = task;
            TaskCompleted = Watch(task);
            MvvmCross.Base.MvxBusy.Track(TaskCompleted);
        }

        public Task Task { get; }
        public Task TaskCompleted { get; }
        /// <summary>
        /// This gives the first inner exception. In MvvmCross, Exception is the task's whole
        /// AggregateException and the inner one is a separate property.
        /// </summary>
        public Exception Exception => Task.Exception?.InnerException;

        static async Task Watch(Task task)
        {
            try { await task; }
            catch (Exception e) { Console.Error.WriteLine($"MvxNotifyTask failed: {e}"); }
        }

        public static MvxNotifyTask Create(Task task) => new MvxNotifyTask(task);

        public static MvxNotifyTask Create(Func<Task> asyncAction) => new MvxNotifyTask(asyncAction());
    }
}

namespace MvvmCross.ViewModels
{
    using MvvmCross.Navigation;

    public interface IMvxAppStart
    {
        Task StartAsync(object hint = null);
        bool IsStarted { get; }
    }

    /// <summary>Starts the app by navigating to its first view model.</summary>
    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public bool IsStarted { get; private set; }

        /// <summary>
        /// Each call navigates again and the hint goes unused, while MvvmCross starts only on the
        /// first call and passes the hint to the application's startup.
        /// </summary>
        public async Task StartAsync(object hint = null)
        {
            IsStarted = true;
            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<TViewModel>();
        }
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    /// <summary>The Core app: registers its services and its app start.</summary>
    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize() { }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel =>
            Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());

        protected void RegisterCustomAppStart<TAppStart>() where TAppStart : class, IMvxAppStart =>
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, TAppStart>();
    }
}

// Stand-in for MvvmCross.Navigation (7.x): builds view models through IoC, runs their lifecycle,
// hands them to the presenter, finds them by name through [assembly: MvxNavigation] routes, and
// completes Navigate<TViewModel, TParameter, TResult> when the view model is closed with a result.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class MvxNavigationAttribute : Attribute
    {
        public MvxNavigationAttribute(Type viewModelOrFacade, string uriRegex)
        {
            ViewModelOrFacade = viewModelOrFacade;
            UriRegex = uriRegex;
        }

        public Type ViewModelOrFacade { get; }
        public string UriRegex { get; }
    }

    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;
        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>;
        Task<bool> Navigate(string path);
        Task<bool> Navigate(Type viewModelType);
        Task<bool> Close(IMvxViewModel viewModel);
        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        readonly object _lock = new object();
        Task _lastShown = Task.CompletedTask;

        IMvxViewPresenter Presenter => Mvx.TryResolve(out IMvxViewPresenter presenter) ? presenter : null;

        /// <summary>Requests are shown in the order they were made (a view model that navigates while it starts is shown after it).</summary>
        async Task<T> InOrder<T>(Func<Task<IMvxViewModel>> load, Func<IMvxViewModel, Task<T>> show)
        {
            var mine = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Task previous;
            lock (_lock)
            {
                previous = _lastShown;
                _lastShown = mine.Task;
            }
            IMvxViewModel viewModel;
            T result;
            try
            {
                viewModel = await load();
                await previous;
                result = await show(viewModel);
            }
            finally
            {
                mine.TrySetResult(true);
            }
            if (viewModel.InitializeTask != null)
                await viewModel.InitializeTask.TaskCompleted;
            return result;
        }

        /// <summary>Builds the view model, runs Init (by reflection) and Prepare, and starts Initialize, as MvvmCross's loader does.</summary>
        public Task<IMvxViewModel> Load(Type viewModelType, Action<IMvxViewModel> prepare)
        {
            var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType);
            var init = viewModelType.GetMethod("Init", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (init != null && init.Invoke(viewModel, null) is Task initTask)
                MvxNotifyTask.Create(initTask);
            viewModel.Prepare();
            prepare?.Invoke(viewModel);
            viewModel.InitializeTask = MvxNotifyTask.Create(() => viewModel.Initialize());
            return Task.FromResult(viewModel);
        }

        /// <summary>The presenter shows the page on the UI thread, as MvvmCross marshals it on the device.</summary>
        async Task<bool> Show(IMvxViewModel viewModel)
        {
            var presenter = Presenter;
            return presenter == null || await Xamarin.Forms.UiThread.InvokeAsync(() => presenter.Show(viewModel));
        }

        public async Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel => await Navigate(typeof(TViewModel));

        public Task<bool> Navigate(Type viewModelType) => InOrder(() => Load(viewModelType, null), Show);

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter> =>
            InOrder(() => Load(typeof(TViewModel), vm => ((IMvxViewModel<TParameter>)vm).Prepare(param)), Show);

        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
        {
            var completion = new TaskCompletionSource<object>();
            await InOrder(() => Load(typeof(TViewModel), vm =>
            {
                ((IMvxViewModelResult<TResult>)vm).CloseCompletionSource = completion;
                ((IMvxViewModel<TParameter>)vm).Prepare(param);
            }), Show);
            try
            {
                // the page waits for its user: that is not work in progress
                return (TResult)await MvvmCross.Base.MvxBusy.WaitingForUser(completion.Task);
            }
            catch (TaskCanceledException)
            {
                return default(TResult);
            }
        }

        /// <summary>Finds the view model whose [assembly: MvxNavigation] route matches the path.</summary>
        public async Task<bool> Navigate(string path)
        {
            var route = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetCustomAttributes<MvxNavigationAttribute>())
                .FirstOrDefault(r => Regex.IsMatch(path, r.UriRegex));
            if (route == null)
                return false;
            return await Navigate(route.ViewModelOrFacade);
        }

        public async Task<bool> Close(IMvxViewModel viewModel)
        {
            var presenter = Presenter;
            return presenter == null || await Xamarin.Forms.UiThread.InvokeAsync(() => presenter.Close(viewModel));
        }

        public async Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result)
        {
            var completion = viewModel.CloseCompletionSource;
            var closed = await Close(viewModel);
            completion?.TrySetResult(result);
            return closed;
        }
    }
}

namespace MvvmCross.Presenters
{
    /// <summary>Shows and closes the view of a view model (the Forms presenter does it for the app).</summary>
    public interface IMvxViewPresenter
    {
        Task<bool> Show(IMvxViewModel viewModel);
        Task<bool> Close(IMvxViewModel viewModel);
    }
}

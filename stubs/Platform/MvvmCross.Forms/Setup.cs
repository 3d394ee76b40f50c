// Stand-in for MvvmCross' Forms setup: builds IoC, the messenger, the navigation service and the Forms
// presenter, lets the head register its own services, runs the Core app's Initialize, creates the
// Forms application and starts the registered app start.
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Forms.Platforms
{
    public abstract class MvxFormsSetup<TApplication, TFormsApplication>
        where TApplication : class, IMvxApplication, new()
        where TFormsApplication : Xamarin.Forms.Application, new()
    {
        public IMvxIoCProvider IoC { get; private set; }
        public MvvmCross.Forms.Presenters.MvxFormsPagePresenter Presenter { get; private set; }
        public TFormsApplication FormsApplication { get; private set; }

        /// <summary>Everything up to the Forms application: IoC, platform services, the Core app.</summary>
        public virtual void Initialize()
        {
            IoC = MvxIoCContainer.Initialize();
            IoC.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            IoC.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            Presenter = new MvvmCross.Forms.Presenters.MvxFormsPagePresenter();
            IoC.RegisterSingleton<IMvxViewPresenter>(Presenter);
            InitializeFirstChance(IoC);
            var app = new TApplication();
            IoC.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();
            InitializeLastChance(IoC);
            FormsApplication = Xamarin.Forms.UiThread.Invoke(() => new TFormsApplication());
        }

        protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider) { }

        protected virtual void InitializeLastChance(IMvxIoCProvider iocProvider) { }

        /// <summary>The Forms application starts, then the app start navigates to the first view model.</summary>
        public virtual Task StartAsync() => Xamarin.Forms.UiThread.InvokeAsync(async () =>
        {
            FormsApplication.SendStart();
            await IoC.Resolve<IMvxAppStart>().StartAsync();
        });
    }
}

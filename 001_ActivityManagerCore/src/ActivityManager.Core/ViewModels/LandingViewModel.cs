/*
 * Drives the app's first screen. Init sets up logging, loads the stored client configuration and
 * login, and applies the saved language or en-GB. A user with a stored client id is routed on:
 * with a still-valid token to the master/detail screen, otherwise to the web or native login page.
 * Without a stored client id the view stays, shows the live client id and app version, and starts
 * a client download. Commands open the client page, check the entered client's server before
 * registration, or open a hidden menu for logs or the sandbox client id.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ActivityManager.Core.API.APIService;
using ActivityManager.Core.InternalServices;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.InternalServices.Localization;
using ActivityManager.Core.InternalServices.Logs;
using ActivityManager.Core.InternalServices.Logs.SeriLog;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.Models.ClientService;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Serilog;
using Serilog.Events;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ActivityManager.Core.ViewModels
{
    public class LandingViewModel : MvxViewModel
    {
        readonly ITranslationService _translationService;
        readonly IMvxNavigationService _navigationService;
        readonly ISharedVariables _sharedVarService;
        /// <summary>
        /// Sets the UI culture; it comes from the Forms DependencyService on iOS and Android and
        /// from the IoC container on other platforms.
        /// </summary>
        readonly ILocalize Localizer;
        readonly IAPIService _apiService;

        // SandBox: WELTETIX-Demo-Test
        const string ClientIdTEST = "WELTETIX-Demo-Test";
        // Live: WELTETIX-Demo-Live
        const string ClientIdLIVE = "WELTETIX-Demo-Live";

        #region Constructor
        /// <summary>
        /// Every service is fetched with TryResolve, so an unregistered service leaves its field
        /// null and only fails when first used. The commands are built here so they exist before
        /// the view binds to them.
        /// </summary>
        public LandingViewModel()
        {
            
            // Services
            MvxSingleton<IMvxIoCProvider>.Instance.TryResolve(out _apiService);
            MvxSingleton<IMvxIoCProvider>.Instance.TryResolve(out _sharedVarService);
            MvxSingleton<IMvxIoCProvider>.Instance.TryResolve(out _translationService);
            MvxSingleton<IMvxIoCProvider>.Instance.TryResolve(out _navigationService);

            // Note: BUG: Xamarin Forms - Unable to resolve ILocalize with MvxIoc - no constructor found
            if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android")
            {
                // GlobalInstance returns one shared instance, the same one LoginViewModel fetches,
                // so a locale set here is the one that page reads back.
                Localizer = DependencyService.Get<ILocalize>(DependencyFetchTarget.GlobalInstance);
            }
            else
            {
                MvxSingleton<IMvxIoCProvider>.Instance.TryResolve(out Localizer);
            }

            // Commands
            LoginVMCommand = new MvxAsyncCommand(ShowClientViewModel);
            RegisterVMCommand = new MvxAsyncCommand(ShowRegisterViewModel);
            SecretMenuCommand = new MvvmCross.Commands.MvxAsyncCommand(ShowSecretMenu);
        }
        #endregion

        #region Init
        /// <summary>
        /// The order matters: logging is configured before any Log call, and the client config is
        /// loaded before the locale choice and the auto-logout check, both of which read it.
        /// </summary>
        public async Task Init()
        {
            SetupLogging();
            ClientConfig = await _sharedVarService.GetClientConfig().ConfigureAwait(false);
            var login = await _sharedVarService.GetStoredLogin().ConfigureAwait(false);

            Log.Information("Network Access: {0}", Connectivity.NetworkAccess);
            Log.Information("Connection Profile: {0}", Connectivity.ConnectionProfiles.FirstOrDefault());

            // A missing config or an empty LanguageSelected falls back to en-GB, as on a first
            // launch with nothing stored.
            if (ClientConfig != null && !string.IsNullOrEmpty(ClientConfig.LanguageSelected))
            {
                Localizer.SetLocale(new CultureInfo(ClientConfig.LanguageSelected));
            }
            else
            {
                Localizer.SetLocale(new CultureInfo("en-GB"));
            }

            // Only the stored client id decides whether the user leaves the landing page; the
            // token and login age then choose between the home screen and a login page.
            if (login != null && !string.IsNullOrWhiteSpace(login.CurrentClientId))
            {
                var stillVerified = await IsUserStillVerified(login);
                await _sharedVarService.SetCurrentClientId(login.CurrentClientId);
                await _translationService.Init().ConfigureAwait(false);

                // All three must hold: a stored login marked successful, a non-empty access token
                // and a session not past the auto-logout window.
                if (login.Success &&
                    !string.IsNullOrEmpty(login.AccessToken) &&
                    stillVerified)
                {
                    Log.Information("Auto Logged In - UserId: {0}", login.UserId);
                    await _navigationService.Navigate<MasterDetailViewModel>().ConfigureAwait(false);
                }
                else
                {
                    Log.Information("Refresh Login Credentials");
                    // Comparing with true treats a null config as not a web view, so the native
                    // login page is the default.
                    if (ClientConfig?.IsWebView == true)
                    {
                        await _navigationService.Navigate<LoginWebViewModel>().ConfigureAwait(false);
                    }
                    else
                    {
                        await _navigationService.Navigate<LoginViewModel>().ConfigureAwait(false);
                    }
                }
            }
            else
            {
                // With no stored client the live client id is prefilled; the hidden menu's sandbox
                // option can replace it before registering.
                ClientId = ClientIdLIVE;
                Version = VersionTracking.CurrentVersion;

                if (ClientConfig != null)
                {
                    // Only the in-memory copy's logo is cleared, to an empty array rather than
                    // null.
                    ClientConfig.CustomerLogo = new byte[0];
                }

                if (Device.RuntimePlatform == "iOS")
                {
                    // The colour change is queued on the main thread and not awaited, so Init
                    // carries on at once.
                    Device.BeginInvokeOnMainThread(async () => {
                        await DependencyService
                           .Get<IDeviceService>()
                           .SetAppColor(true);
                    });
                }

                // ViewLoaded becomes true before the client download is awaited, not after it
                // finishes.
                ViewLoaded = true;
                await _apiService.DownloadClients(false);
            }
        }
        #endregion

        #region Commands
        public IMvxAsyncCommand LoginVMCommand { get; private set; }

        public IMvxAsyncCommand RegisterVMCommand { get; private set; }

        public IMvxAsyncCommand SecretMenuCommand { get; private set; }
        #endregion

        #region Properties

        private string clientId;
        public string ClientId
        {
            get { return clientId; }
            set
            {
                clientId = value;
                RaisePropertyChanged(() => ClientId);
            }
        }

        private string version;
        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public string Version
        {
            get { return version; }
            set
            {
                version = value;
                RaisePropertyChanged(() => Version);
            }
        }

        private ClientConfiguration clientConfig;
        public ClientConfiguration ClientConfig
        {
            get { return clientConfig; }
            set
            {
                clientConfig = value;
                RaisePropertyChanged(() => ClientConfig);
            }
        }

        bool viewLoaded;
        public bool ViewLoaded
        {
            get { return viewLoaded; }
            set
            {
                viewLoaded = value;
                RaisePropertyChanged(() => ViewLoaded);
            }
        }

        #endregion

        #region Methods
        async Task ShowClientViewModel()
        {
            await _navigationService.Navigate<ClientViewModel>().ConfigureAwait(false);
        }

        /// <summary>
        /// Trims the entered client id, makes it current and looks up its server. A failed lookup
        /// shows the server's message, or "Internal Server Error" when that is blank, and stops
        /// before navigating. On success translations are refreshed and the config reloaded before
        /// registration opens.
        /// </summary>
        async Task ShowRegisterViewModel()
        {
            Models.ClientResponse clientResult = new Models.ClientResponse();
            using (UserDialogs.Instance.Loading("Loading...", null, null, true))
            {
                await _sharedVarService.SetCurrentClientId(ClientId.Trim());
                clientResult = await _apiService.GetServer();
            }
            if (clientResult.Success == false)
            {
                string error = string.IsNullOrWhiteSpace(clientResult.ErrorMessage) ? "Internal Server Error" : clientResult.ErrorMessage;
                Log.Warning("Landing to register error: {0}", error);
                UserDialogs.Instance.Alert(error, "Attention", "OK");
                return;
            }
            using (UserDialogs.Instance.Loading("Loading...", null, null, true))
            {
                await _translationService.Init(refresh: true);
                ClientConfig = await _apiService.GetClientConfiguration();
            }
            await _navigationService.Navigate<RegisterViewModel>().ConfigureAwait(false);
        }

        /// <summary>
        /// Display secret menu, what are you going to find in there I wonder?
        /// </summary>
        private async Task ShowSecretMenu()
        {
            // Results are matched ordinally against these same literals; any other result, such as
            // cancelling, does nothing.
            string[] actions = { "Logs", "Sandbox mode" };
            string result =
                await UserDialogs.Instance.ActionSheetAsync("Select Action", "Cancel", null, null, actions);
            if (result.Equals("Logs", StringComparison.Ordinal))
            {
                await _navigationService.Navigate<LogViewModel>();
            }

            if (result.Equals("Sandbox mode", StringComparison.Ordinal))
            {
                // Only replaces the client id held here; it takes effect when registration later
                // uses ClientId.
                ClientId = ClientIdTEST;
            }
        }

        /// <summary>
        /// Returns false only when auto-logout is enabled and LoggedInDate plus LoginTimeSpan lies
        /// before the current UTC time. For example, a login at 08:00 with an 8-hour span fails a
        /// check at 16:01. A null user or config, disabled auto-logout, or an exception (which is
        /// logged) all count as still verified.
        /// </summary>
        private Task<bool> IsUserStillVerified(Models.Login.StoredLogin user)
        {
            try
            {
                if (user != null && ClientConfig != null && ClientConfig.AutoLogoutEnabled)
                {
                    if (user.LoggedInDate.Add(ClientConfig.LoginTimeSpan) < DateTime.UtcNow)
                    {
                        return Task.FromResult(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("IsUserStillVerified failed: {0}", ex.Message);
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Setups logging down to debug level
        /// </summary>
        internal static void SetupLogging()
        {
            // Sets the switch from GetCurrentSwitch to Debug and builds a new global Serilog
            // logger on it, writing to PCL storage and the current preview sink. Calling it again
            // replaces Log.Logger.
            var appLevelSwitch = AppLoggingLevelSwitch.GetCurrentSwitch();

            appLevelSwitch.MinimumLevel = LogEventLevel.Debug;
            Log.Logger = new LoggerConfiguration().
                MinimumLevel.ControlledBy(appLevelSwitch).
                WriteTo.PCLStorage(LogEventLevel.Debug).
                WriteTo.CurrentPreview(LogEventLevel.Debug).
                CreateLogger();
        }
        #endregion
    }
}

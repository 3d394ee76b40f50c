/*
 * Runs the logout screen and owns the app's full reset. ResetApp logs out through the API, clears
 * translations and shared variables, restores the app colour on iOS and opens ClientViewModel.
 * LoginWebViewModel navigates here when no configuration is stored, and Initialize then takes the
 * reset path for the same reason. The screen also keeps a language picker that saves the chosen
 * code into the client configuration. DoExternalLogout returns to LoginWebViewModel once the
 * logout callback supplies data.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ActivityManager.Core.API.APIService;
using ActivityManager.Core.API.HttpClient;
using ActivityManager.Core.InternalServices;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.InternalServices.Localization;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.ClientService;
using ActivityManager.Core.Models.Translation;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Serilog;
using Xamarin.Forms;
using MvvmCross.ViewModels;

namespace ActivityManager.Core.ViewModels
{
    /// <summary>
    /// View model behind the logout screen; ClientConfig is shared state read by Initialize and
    /// ViewAppearing and written by the language setter.
    /// </summary>
    public class LogoutWebViewModel : MvxViewModel
    {
        public override async Task Initialize()
        {
            ClientConfig = await _sharedVarsService.GetClientConfig();

            if (ClientConfig == null)
            {
                // A missing configuration means the app cannot continue, so the full reset runs
                // before base initialization.
                await ResetApp();
            }

            await base.Initialize();
        }

        public override async void ViewAppearing()
        {
            if (ClientConfig == null)
            {
                // Second attempt in case the configuration was stored after Initialize ran.
                ClientConfig = await _sharedVarsService.GetClientConfig();
            }

            base.ViewAppearing();

            // Falls back to an empty list when no configuration exists, so the picker is never
            // bound to null.
            Languages = new ObservableCollection<LanguageModel>(ClientConfig?.Languages ?? Enumerable.Empty<LanguageModel>());

            if (Localizer != null)
            {
                var code = Localizer.GetCurrentCultureInfo();
                if(Languages != null && Languages.Count > 0 && !string.IsNullOrEmpty(code.Name))
				{
					// Picks the first language whose Code contains the culture's two-letter
					// prefix, so "fr-FR" matches "fr-BE" if that comes first. No match leaves the
					// selection unchanged, because the setter ignores null.
					SelectedLanguage = Languages.Where(l => l.Code.Contains(code.Name.Substring(0, 2))).FirstOrDefault();
                }
            }
        }

        public LogoutWebViewModel(IMvxNavigationService navigationService, 
                                  ITranslationService translationService, 
                                  ISharedVariables sharedVarsService,
                                  IAPIService apiService)
        {
            _navigationService = navigationService;
            _translationService = translationService;
            _sharedVarsService = sharedVarsService;
            _apiService = apiService;

            SecretMenuCommand = new MvxAsyncCommand(ShowSecretMenu);

            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                Localizer = DependencyService.Get<ILocalize>();
            }
            else
            {
                // Outside iOS and Android the localizer comes from the MvvmCross container and
                // stays null if none is registered.
                Mvx.IoCProvider.TryResolve(out Localizer);
            }
        }

        public IMvxAsyncCommand SecretMenuCommand { get; private set; }

        public ClientConfiguration ClientConfig
        {
            get => clientConfig;
            set
            {
                clientConfig = value;
                RaisePropertyChanged(() => ClientConfig);
            }
        }

        public ObservableCollection<LanguageModel> Languages
        {
            get => languages;
            set
            {
                languages = value;
                RaisePropertyChanged(() => Languages);
            }
        }

        public LanguageModel SelectedLanguage
        {
            get => selectedLanguage;
            set
            {
                if (value != null)
                {
                    selectedLanguage = value;

                    RaisePropertyChanged(() => SelectedLanguage);
                    // Started without awaiting, so the setter returns before the locale change and
                    // save complete.
                    ChangeSelectedLanguage();
                }
            }
        }

        private async Task ChangeSelectedLanguage()
        {
            // Unlike the login screen, no labels are refreshed here; only the locale is set, when
            // a localizer exists.
            Localizer?.SetLocale(new System.Globalization.CultureInfo(SelectedLanguage.Code));

            // The chosen code is saved even when there is no localizer.
            ClientConfig.LanguageSelected = SelectedLanguage.Code;
            await _sharedVarsService.SetClientConfig(ClientConfig);
        }

        private async Task ShowSecretMenu()
        {
            var result = await UserDialogs.Instance.ActionSheetAsync("Select Action", "Cancel", null, null, new[]
			{
					"Logs",
					"Reset",
			});
            // Ordinal match against the menu labels; any other result does nothing.
            if (result.Equals("Logs", StringComparison.Ordinal))
            {
                await _navigationService.Navigate<LogViewModel>();
            }
            else if (result.Equals("Reset", StringComparison.Ordinal))
            {
                await ResetApp();
            }
        }

        private async Task ResetApp()
        {
            // Order: API logout, then translation reset, then shared-variable reset, all awaited
            // before navigation to client setup.
            await _apiService.Logout(true);
            await _translationService.Reset();
            await _sharedVarsService.Reset();

            if (Device.RuntimePlatform == Device.iOS)
            {
                // The colour change is queued on the main thread and not awaited, so navigation
                // can start before it finishes.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DependencyService.Get<IDeviceService>().SetAppColor(true);
                });
            }

            await _navigationService.Navigate<ClientViewModel>().ConfigureAwait(false);
        }

        /// <summary>
        /// Only non-empty callback data sends the user back to login; null or empty data leaves the
        /// screen as it is.
        /// </summary>
        public async Task DoExternalLogout(string data)
        {
            if (await HttpService.IsConnected() == false)
            {
                // Offline handling reuses the login message and log text, then returns without
                // navigating.
                var noConnection = await _translationService.GetString("UnableToLogInAsWereCurrentlyNotOnline", "Unable to log in, as we're currently not online").ConfigureAwait(false);
                Log.Warning("Attempting to log in, whilst being offline");
                UserDialogs.Instance.Alert(noConnection);
                return;
            }
            if (!string.IsNullOrEmpty(data))
            {
                await _navigationService.Navigate<LoginWebViewModel>().ConfigureAwait(false); 
            }
        }

        private readonly IAPIService _apiService;
        private readonly IMvxNavigationService _navigationService;
        private readonly ITranslationService _translationService;
        private readonly ISharedVariables _sharedVarsService;
        private readonly ILocalize Localizer = null;

        private ClientConfiguration clientConfig;
        private ObservableCollection<LanguageModel> languages;
        private LanguageModel selectedLanguage;
    }
}

/*
 * Drives the client-entry screen. Init refreshes the client list, loads any stored client
 * configuration, applies its saved language and fills in the version and background image.
 * LoginVMCommand validates the entered client id, stores it and asks the API for the server. On
 * success it loads translations and the client configuration, then navigates to the web or native
 * login page. BackCommand and the Reset choice of SecretMenuCommand both navigate to
 * LandingViewModel, and the Logs choice opens LogViewModel. Failures in the login command surface
 * as alert dialogs and Serilog warnings rather than as exceptions.
 */
using ActivityManager.Core.API.APIService;
using ActivityManager.Core.Constants;
using ActivityManager.Core.InternalServices;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.InternalServices.Localization;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.ClientService;
using Acr.UserDialogs;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Serilog;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ActivityManager.Core.ViewModels
{
    public class ClientViewModel : MvxViewModel
    {
        private readonly ITranslationService _translationService;
        private readonly IMvxNavigationService _navigationService;
        private readonly ISharedVariables _sharedVarService;
        private readonly ILocalize Localizer;
        private readonly IDeviceService _deviceService;
        private readonly IAPIService _apiService;

        public ClientViewModel(IMvxNavigationService navigationService, ITranslationService translationService,
           ISharedVariables sharedVariables, IAPIService apiService)
        {
            _translationService = translationService;
            _navigationService = navigationService;
            _sharedVarService = sharedVariables;
            _apiService = apiService;

            // On iOS and Android, Localizer and the device service come from Xamarin.Forms
            // DependencyService; elsewhere they come from the MvvmCross IoC container. TryResolve
            // leaves the field null when the type is not registered, and Init reads both fields.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                Localizer = DependencyService.Get<ILocalize>();
                _deviceService = DependencyService.Get<IDeviceService>();
            }
            else
            {
                MvxSingleton<IMvxIoCProvider>.Instance.TryResolve<ILocalize>(out Localizer);
                MvxSingleton<IMvxIoCProvider>.Instance.TryResolve<IDeviceService>(out _deviceService);
            }
            BackCommand = new MvxAsyncCommand(ShowLandingView);
            LoginVMCommand = new MvxAsyncCommand(ShowLoginViewModel);
            SecretMenuCommand = new MvxAsyncCommand(ShowSecretMenu);
        }
        /// <summary>
        /// The client list is downloaded before the stored configuration is read. ViewLoaded is set
        /// only after every other property, so a view bound to it sees the finished state.
        /// </summary>
        public async Task Init()
        {
            await _apiService.DownloadClients(true);
            ClientConfig = await _sharedVarService.GetClientConfig().ConfigureAwait(false);
            ClientBackgroundImage = ImageSource.FromFile(ImageConstants.ClientBackgroundImage);
            // The locale changes only when a configuration exists and its language is non-empty. A
            // value such as "fr-FR" becomes that CultureInfo; otherwise the current locale stays
            // as it is.
            if (ClientConfig != null && !string.IsNullOrEmpty(ClientConfig.LanguageSelected))
            {
                Localizer.SetLocale(new CultureInfo(ClientConfig.LanguageSelected));
            }
            Version = _deviceService.Version;
            ViewLoaded = true;
        }
        public IMvxAsyncCommand BackCommand { get; private set; }
        public IMvxAsyncCommand LoginVMCommand { get; private set; }
        public IMvxAsyncCommand SecretMenuCommand { get; private set; }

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

        private bool viewLoaded;

        public bool ViewLoaded
        {
            get { return viewLoaded; }
            set
            {
                viewLoaded = value;
                RaisePropertyChanged(() => ViewLoaded);
            }
        }
        private ImageSource clientBackgroundImage;
        public ImageSource ClientBackgroundImage
        {
            get { return clientBackgroundImage; }
            set
            {
                clientBackgroundImage = value;
                RaisePropertyChanged(() => ClientBackgroundImage);
            }
        }
        /// <summary>
        /// An empty or null ClientId stops at an alert with nothing stored. A failed server lookup
        /// shows the API's message, or "Internal Server Error" when that message is blank, and
        /// resets the download client count. Success loads translations and the configuration
        /// before choosing the login page.
        /// </summary>
        async Task ShowLoginViewModel()
        {
            if (string.IsNullOrEmpty(ClientId))
            {
                UserDialogs.Instance.Alert("Please enter a Client and try again", "Attention", "OK");
                return;
            }
            Log.Verbose("Attempting to access Client {clientTxt}.", ClientId);

            try
            {
                ClientResponse clientResponse = new ClientResponse();

                // Disposing the loading handle at the end of the using block closes the dialog
                // even if a call inside throws, before the catch shows its alert.
                using (UserDialogs.Instance.Loading("Loading...", null, null, true))
                {
                    // The id is trimmed before it is stored, so " abc " is saved as "abc", and it
                    // is stored before GetServer runs.
                    await _sharedVarService.SetCurrentClientId(ClientId.Trim());
                    clientResponse = await _apiService.GetServer();
                }

                if (!clientResponse.Success)
                {
                    string error = string.IsNullOrWhiteSpace(clientResponse.ErrorMessage) ? "Internal Server Error" : clientResponse.ErrorMessage;
                    Log.Warning("Client access error: {0}", error);
                    UserDialogs.Instance.Alert(error, "Attention", "OK");
                    _apiService.ResetDownloadClientCount();
                    return;
                }

                using (UserDialogs.Instance.Loading("Downloading Files...", null, null, true))
                {
                    await _translationService.Init(true);
                    ClientConfig = await _apiService.GetClientConfiguration();
                }
                // ClientConfig here is the value just fetched from the API, replacing the one Init
                // read. IsWebView picks LoginWebViewModel over LoginViewModel.
                if(ClientConfig.IsWebView)
                {
                    await _navigationService.Navigate<LoginWebViewModel>().ConfigureAwait(false);
                }
                else
                {
                    await _navigationService.Navigate<LoginViewModel>().ConfigureAwait(false);
                }
               
            }
            catch (Exception ex)
            {
                // Any exception from storing the id, fetching data or navigating ends here with
                // the same generic alert.
                Log.Warning("Client null error: {0}", ex.Message);
                Log.Warning("Check Versioning on AnyFormsAPI");
                UserDialogs.Instance.Alert("Internal Server Error", "Attention", "OK");
            }
        }
        private async Task ShowLandingView()
        {
            await ResetApp();
        }
        /// <summary>
        /// Only an exact ordinal match on "Logs" or "Reset" acts; any other result, such as Cancel,
        /// does nothing.
        /// </summary>
        private async Task ShowSecretMenu()
        {
            string[] actions = { "Logs", "Reset" };

            string sAction = await UserDialogs.Instance.ActionSheetAsync("Select Action", "Cancel", null, null, actions);

            if (sAction.Equals("Logs", StringComparison.Ordinal))
            {
                await _navigationService.Navigate<LogViewModel>();
            }
            else if (sAction.Equals("Reset", StringComparison.Ordinal))
            {
                await ResetApp();
            }
        }
        /// <summary>
        /// Back and the Reset action share this single navigation to LandingViewModel.
        /// </summary>
        private async Task ResetApp()
        {
            await _navigationService.Navigate<LandingViewModel>().ConfigureAwait(false);
        }
    }
}

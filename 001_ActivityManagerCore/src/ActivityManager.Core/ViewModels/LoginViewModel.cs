/*
 * Backs the native login screen. Initialize loads the stored client configuration and resets to
 * client selection when none exists. Each time the view appears the configuration is downloaded
 * again, and the background image, translated captions and language list are filled in. The
 * language matching the current culture is preselected, which re-applies the locale and saves the
 * choice. AttemptLogin checks connectivity, refreshes the config, logs in, stores the login and
 * loads translated content before opening the master/detail screen. ResetApp runs on a missing
 * config, a failed config, or from the hidden menu; it logs out, clears translations and shared
 * state, and returns to the client page.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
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
using ActivityManager.Core.Models.Login;
using ActivityManager.Core.Models.Translation;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Serilog;
using Xamarin.Forms;

namespace ActivityManager.Core.ViewModels
{
    public class LoginViewModel : MvxViewModel
    {
        readonly IAPIService _apiService;
        readonly IMvxNavigationService _navigationService;
        readonly ITranslationService _translationService;
        readonly ISharedVariables _sharedVarsService;
        readonly ILocalize Localizer;

        #region Constructor
        /// <summary>
        /// The services are injected, but Localizer uses the same platform split as the landing
        /// page: DependencyService on iOS and Android, the IoC container elsewhere.
        /// </summary>
        public LoginViewModel(IMvxNavigationService navigationService,
            ITranslationService translationService,
             ISharedVariables sharedVarsService,
            IAPIService apiService)
        {
            _navigationService = navigationService;
            _translationService = translationService;
            _sharedVarsService = sharedVarsService;

            _apiService = apiService;

            // Commands
            LoginVMCommand = new MvxAsyncCommand(AttemptLogin);
            SecretMenuCommand = new MvvmCross.Commands.MvxAsyncCommand(ShowSecretMenu);

            if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android")
            {
                Localizer = DependencyService.Get<ILocalize>(DependencyFetchTarget.GlobalInstance);
            }
            else
            {
                MvxSingleton<IMvxIoCProvider>.Instance.TryResolve(out Localizer);
            }
        }
        #endregion

        #region Initialize
        /// <summary>
        /// A null stored config means no client has been chosen, so ResetApp sends the user back to
        /// the client page before base initialisation runs.
        /// </summary>
        public override async Task Initialize()
        {
            ClientConfig = await _sharedVarsService.GetClientConfig();

            // If ClientConfig is null and Login page has been loaded then reset
            if (ClientConfig == null)
            {
                await ResetApp();
            }

            await base.Initialize();
        }

        /// <summary>
        /// Runs on every appearance, so the config download and caption lookups repeat each time
        /// the page is shown. The stored config is read first only when Initialize left it null.
        /// </summary>
        public override async void ViewAppearing()
        {
            if (ClientConfig == null)
            {
                ClientConfig = await _sharedVarsService.GetClientConfig();
            }

            base.ViewAppearing();
            using (UserDialogs.Instance.Loading("Downloading Files...", null, null, true))
            {
                // Replaces the stored config with the freshly downloaded one; its Success flag
                // below decides whether the page stays.
                ClientConfig = await _apiService.GetClientConfiguration();
            }

            // Only a non-empty byte array becomes an image. The factory wraps the same array in a
            // new stream whenever the image source opens it.
            if (ClientConfig.LoginBackgroundImage != null && ClientConfig.LoginBackgroundImage.Length > 0)
            {
                LoginBackgroundImage = ImageSource.FromStream(() => new MemoryStream(ClientConfig.LoginBackgroundImage));
            }

            // Each lookup passes a key and English text with the same meaning.
            UsernamePlaceHolder = await _translationService.GetString("Username", "Username").ConfigureAwait(false);
            PasswordPlaceHolder = await _translationService.GetString("Password", "Password").ConfigureAwait(false);
            LoginText = await _translationService.GetString("Login", "Login").ConfigureAwait(false);

            LoginIcon = FontAwesomeIcon.SignIn;

            // A config reporting failure is treated as the API being unreachable: the app is reset
            // to client selection and the rest of setup is skipped.
            if (ClientConfig.Success == false)
            {
                Log.Error("API website is down. Resetting to client page...");
                await ResetApp();
                return;
            }
            
            
            if (ClientConfig != null)
            {
                Languages = new ObservableCollection<LanguageModel>(ClientConfig.Languages);
            }
            else
            {
                // Without a config the picker gets a single English entry with code en-gb.
                Log.Error("ClientConfig is null at LoginPage");
                Languages = new ObservableCollection<LanguageModel>();
                Languages.Add(new LanguageModel { Code = "en-gb", Name = "English" });
            }

            if (Localizer != null)
            {
                var cult = Localizer.GetCurrentCultureInfo();
                // Matching uses the first two letters of the culture name. For example, en-GB
                // gives "en", which picks the first language whose code contains it, such as
                // en-gb. No match yields null, which the setter ignores, so the selection is left
                // as it was.
                if (Languages != null && Languages.Count > 0 && !string.IsNullOrEmpty(cult.Name))
                {
                    SelectedLanguage = Languages
                        .Where(l => l.Code.Contains(cult.Name.Substring(0, 2)))
                        .FirstOrDefault();
                }
            }

            // Clean android Files
            if(Device.RuntimePlatform == "Android")
            {
                // Android files are cleaned only on Android and only when a device service is
                // registered.
                var deviceService = DependencyService.Get<IDeviceService>();
                if (deviceService != null)
                {
                    await deviceService.CleanAndroidFiles().ConfigureAwait(false);
                }
            }
        }
        #endregion

        #region Commands
        public IMvxAsyncCommand LoginVMCommand { get; private set; }

        public IMvxAsyncCommand SecretMenuCommand { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// The connectivity check comes first, so no request is sent while offline and a translated
        /// alert is shown instead.
        /// </summary>
        async Task AttemptLogin()
        {
            bool isConnected = await HttpService.IsConnected();
            if (isConnected == false)
            {
                string alertNotConnected = await _translationService.GetString("UnableToLogInAsWereCurrentlyNotOnline", "Unable to log in, as we're currently not online").ConfigureAwait(false);
                Log.Warning("Attempting to log in, whilst being offline");
                UserDialogs.Instance.Alert(alertNotConnected);
                return;
            }
            using (UserDialogs.Instance.Loading("Downloading Files...", null, null, true))
            {
                // The config is refreshed before every login attempt, not only when the page
                // appears.
                ClientConfig = await _apiService.GetClientConfiguration();
            }
            
            string translate = await _translationService.GetString("Checking", "Checking").ConfigureAwait(false);
            LoginResponse loginResult = new LoginResponse();

            // Perform login
            using (UserDialogs.Instance.Loading(translate, null, null, true))
            {
                loginResult = await _apiService.Login(Username, password).ConfigureAwait(false);
            }

            if (loginResult.Success == false)
            {
                string error = await _translationService.GetString("SorryAnErrorOccured", "Sorry, an error occured").ConfigureAwait(false);
                // invalid_grant, the OAuth 2.0 error code for rejected credentials, gets the
                // invalid-credentials message; every other failure gets the generic one.
                if (loginResult.ErrorMessage == "invalid_grant")
                {
                    error = await _translationService.GetString("InvalidCredentialsPleaseTryAgain", "Invalid Credentials. Please try again.").ConfigureAwait(false);
                }

                UserDialogs.Instance.Alert(error);
                return;
            }
            else
            {
                // The login is stored before content loads and navigation starts.
                await _apiService.StoreLogin(loginResult).ConfigureAwait(false);
                Log.Information("UserId {0} logged in", loginResult.UserId);

                translate = await _translationService.GetString("Loading", "Loading").ConfigureAwait(false);
                using (UserDialogs.Instance.Loading(translate, null, null, true))
                {
                    // Content is loaded without a refresh, and both steps run inside the loading
                    // dialog, so it stays up until the home screen has been requested.
                    await _translationService.GetContent(refresh: false).ConfigureAwait(false);
                    await _navigationService.Navigate<MasterDetailViewModel>().ConfigureAwait(false);
                }
            }
        }
        #endregion

        #region Properties
        private ImageSource loginBackgroundImage;
        public ImageSource LoginBackgroundImage
        {
            get { return loginBackgroundImage; }
            set
            {
                loginBackgroundImage = value;
                RaisePropertyChanged(() => LoginBackgroundImage);
            }
        }

        private string username;
        public string Username
        {
            get { return username; }
            set
            {
                username = value;
                RaisePropertyChanged(() => Username);
            }
        }

        private string password;
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        private string usernamePlaceHolder;
        public string UsernamePlaceHolder
        {
            get { return usernamePlaceHolder; }
            set
            {
                usernamePlaceHolder = value;
                RaisePropertyChanged(() => UsernamePlaceHolder);
            }
        }

        private string passwordPlaceHolder;
        public string PasswordPlaceHolder
        {
            get { return passwordPlaceHolder; }
            set
            {
                passwordPlaceHolder = value;
                RaisePropertyChanged(() => PasswordPlaceHolder);
            }
        }

        private string loginText;
        public string LoginText
        {
            get { return loginText; }
            set
            {
                loginText = value;
                RaisePropertyChanged(() => LoginText);
            }
        }

        private FontAwesomeIcon loginIcon;
        public FontAwesomeIcon LoginIcon
        {
            get { return loginIcon; }
            set
            {
                loginIcon = value;
                RaisePropertyChanged(() => LoginIcon);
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

        private ObservableCollection<LanguageModel> languages;
        public ObservableCollection<LanguageModel> Languages
        {
            get { return languages; }
            set
            {
                languages = value;
                RaisePropertyChanged(() => Languages);
            }
        }

        LanguageModel selectedLanguage;
        /// <summary>
        /// Null is ignored, so clearing the picker keeps the previous language. Any non-null value,
        /// even the same one, starts ChangeSelectedLanguage without awaiting it, so the setter
        /// returns before the locale and captions update.
        /// </summary>
        public LanguageModel SelectedLanguage
        {
            get { return selectedLanguage; }
            set
            {
                if (value != null)
                {
                    selectedLanguage = value;
                    RaisePropertyChanged(() => SelectedLanguage);
                    ChangeSelectedLanguage();
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the locale from the code (en-gb gives the en-GB culture) and reads the three
        /// captions again in that culture. It then writes the code into the config and saves it;
        /// the landing page reads it on the next launch. This needs ClientConfig to be set.
        /// </summary>
        async Task ChangeSelectedLanguage()
        {
            if (Localizer != null)
            {
                Localizer.SetLocale(new CultureInfo(SelectedLanguage.Code));

                UsernamePlaceHolder = await _translationService.GetString("Username", "Username").ConfigureAwait(false);
                PasswordPlaceHolder = await _translationService.GetString("Password", "Password").ConfigureAwait(false);
                LoginText = await _translationService.GetString("Login", "Login").ConfigureAwait(false);

                LoginIcon = FontAwesomeIcon.SignIn;
            }

            ClientConfig.LanguageSelected = SelectedLanguage.Code;
            await _sharedVarsService.SetClientConfig(ClientConfig);
        }

        /// <summary>
        /// Display secret menu, what are you going to find in there I wonder?
        /// </summary>
        private async Task ShowSecretMenu()
        {
            // This menu offers Reset in place of the landing page's sandbox option.
            string[] actions = { "Logs", "Reset" };
            string result =
                await UserDialogs.Instance.ActionSheetAsync("Select Action", "Cancel", null, null, actions);
            if (result.Equals("Logs", StringComparison.Ordinal))
            {
                await _navigationService.Navigate<LogViewModel>();
            }

            if (result.Equals("Reset", StringComparison.Ordinal))
            {
                await ResetApp();
            }
        }

        /// <summary>
        /// Logs out with true, clears translations and then shared variables, wipes the logo on the
        /// in-memory config, and resets the iOS colour on the main thread without awaiting it. Only
        /// then does it navigate to the client page.
        /// </summary>
        private async Task ResetApp()
        {
            await _apiService.Logout(true);
            await _translationService.Reset();
            await _sharedVarsService.Reset();

            if (ClientConfig != null)
            {
                ClientConfig.CustomerLogo = new byte[0];
            }

            if (Device.RuntimePlatform == "iOS")
            {
                Device.BeginInvokeOnMainThread(async () => {
                    await DependencyService
                        .Get<IDeviceService>()
                        .SetAppColor(true);
                });
            }

            await _navigationService.Navigate<ClientViewModel>().ConfigureAwait(false);
        }
        #endregion
    }
}

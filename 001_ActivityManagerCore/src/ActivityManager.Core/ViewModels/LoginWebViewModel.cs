/*
 * Runs the login screen. Initialize and ViewAppearing load the stored client configuration, fill
 * translated labels and build a language picker. They also preselect the language that matches the
 * current culture. DoExternalLogin signs in a given user name, stores the result, loads translated
 * content and opens MasterDetailViewModel. Choosing a language changes the locale, re-reads the
 * labels and saves the code into the shared client configuration. If no configuration is stored,
 * control moves to LogoutWebViewModel, whose Initialize finds the same missing configuration and
 * runs its full reset.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ActivityManager.Core.API.APIService;
using ActivityManager.Core.API.HttpClient;
using ActivityManager.Core.InternalServices;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.InternalServices.Localization;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.ClientService;
using ActivityManager.Core.Models.Login;
using ActivityManager.Core.Models.Translation;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Serilog;
using Xamarin.Forms;
using MvvmCross.ViewModels;

namespace ActivityManager.Core.ViewModels
{
    /// <summary>
    /// View model behind the login screen; ClientConfig is shared state that Initialize,
    /// ViewAppearing and the language setter all read or write.
    /// </summary>
    public class LoginWebViewModel : MvxViewModel
    {
        public override async Task Initialize()
        {
            ClientConfig = await _sharedVarsService.GetClientConfig();

            if (ClientConfig == null)
            {
                // With no stored configuration this view model cannot fill its language list, so
                // it hands off to LogoutWebViewModel; base.Initialize still runs afterwards.
                await ResetApp();
            }

            await base.Initialize();
        }

        public override async void ViewAppearing()
        {
            // Second attempt in case the configuration was stored after Initialize ran.
            if (ClientConfig == null)
            {
                ClientConfig = await _sharedVarsService.GetClientConfig();
            }

            base.ViewAppearing();

            UsernamePlaceHolder = await _translationService.GetString("Username", "Username").ConfigureAwait(false);
            PasswordPlaceHolder = await _translationService.GetString("Password", "Password").ConfigureAwait(false);
            LoginText = await _translationService.GetString("Login", "Login").ConfigureAwait(false);
            LoginIcon = FontAwesomeIcon.SignIn;

            // Falls back to an empty list when there is no configuration, so the picker gets a
            // non-null collection.
            Languages = new ObservableCollection<LanguageModel>(ClientConfig?.Languages ?? Enumerable.Empty<LanguageModel>());

			 if (Localizer != null)
				{
					var code = Localizer.GetCurrentCultureInfo();
					if(Languages != null && Languages.Count > 0 && !string.IsNullOrEmpty(code.Name))
					{
						// Matches on the first two letters of the culture name: "en-GB" gives
						// "en", which picks the first language whose Code contains "en", such as
						// "en-US". If nothing matches, FirstOrDefault yields null and the setter
						// ignores it.
						SelectedLanguage = Languages.Where(l => l.Code.Contains(code.Name.Substring(0, 2))).FirstOrDefault();
					}
				}

            if (Device.RuntimePlatform == Device.Android)
            {
                // The Android file cleanup runs every time the view appears, after the labels and
                // language list are set.
                await DependencyService.Get<IDeviceService>().CleanAndroidFiles();
            }
        }

        /// <summary>
        /// Dependencies come from the MvvmCross container; the localizer is resolved here rather
        /// than injected.
        /// </summary>
        public LoginWebViewModel(IMvxNavigationService navigationService, 
                                 ITranslationService translationService, 
                                 ISharedVariables sharedVarsService,
                                 IAPIService apiService )
        {
            _navigationService = navigationService;
            _translationService = translationService;
            _sharedVarsService = sharedVarsService;
            _apiService = apiService;

            SecretMenuCommand = new MvxAsyncCommand(ShowSecretMenu);

            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                // On iOS and Android the localizer comes from the Xamarin.Forms DependencyService;
                // on other platforms it comes from the MvvmCross IoC container, and stays null if
                // nothing is registered there.
                Localizer = DependencyService.Get<ILocalize>();
            }
            else
            {
                Mvx.IoCProvider.TryResolve(out Localizer);
            }
        }

        public IMvxAsyncCommand SecretMenuCommand { get; private set; }

        public string Username
        {
            get => username;
            set
            {
                username = value;
                RaisePropertyChanged(() => Username);
            }
        }

        public string Password
        {
            get => password;
            set
            {
                password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        public string UsernamePlaceHolder
        {
            get => usernamePlaceHolder;
            set
            {
                usernamePlaceHolder = value;
                RaisePropertyChanged(() => UsernamePlaceHolder);
            }
        }

        public string PasswordPlaceHolder
        {
            get => passwordPlaceHolder;
            set
            {
                passwordPlaceHolder = value;
                RaisePropertyChanged(() => PasswordPlaceHolder);
            }
        }

        public string LoginText
        {
            get => loginText;
            set
            {
                loginText = value;
                RaisePropertyChanged(() => LoginText);
            }
        }

        public FontAwesomeIcon LoginIcon
        {
            get => loginIcon;
            set
            {
                loginIcon = value;
				RaisePropertyChanged(() => LoginIcon);
            }
        }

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
                // A null value is dropped, so an unmatched culture in ViewAppearing keeps the
                // previous selection instead of clearing it.
                if (value != null)
                {
                    selectedLanguage = value;

                    RaisePropertyChanged(() => SelectedLanguage);
                    // The returned task is not awaited, so the setter returns before the locale
                    // change and save finish.
                    ChangeSelectedLanguage();
                }
            }
        }

        /// <summary>
        /// Applies the chosen language and persists its code into the shared client configuration.
        /// </summary>
        private async Task ChangeSelectedLanguage()
        {
            if (Localizer != null)
            {
                Localizer.SetLocale(new CultureInfo(SelectedLanguage.Code));

                // The labels are fetched again after SetLocale, so they follow the new locale.
                UsernamePlaceHolder = await _translationService.GetString("Username", "Username").ConfigureAwait(false);
                PasswordPlaceHolder = await _translationService.GetString("Password", "Password").ConfigureAwait(false);
                LoginText = await _translationService.GetString("Login", "Login").ConfigureAwait(false);
                LoginIcon = FontAwesomeIcon.SignIn;
            }

            // Runs even without a localizer, so the choice is still saved when the locale cannot
            // be changed.
            ClientConfig.LanguageSelected = SelectedLanguage.Code;
            await _sharedVarsService.SetClientConfig(ClientConfig);
        }

        private async Task ShowSecretMenu()
        {
            // Hidden menu offering two actions, log viewing and app reset; the chosen label is
            // compared to the same literals below.
            var result = await UserDialogs.Instance.ActionSheetAsync("Select Action", "Cancel", null, null, new[]
            {
                    "Logs", 
                    "Reset",
            });
            // Compares ordinally against the menu labels; any other result does nothing.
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
            // Reset is delegated to LogoutWebViewModel, which clears state when it finds no stored
            // configuration.
            await _navigationService.Navigate<LogoutWebViewModel>().ConfigureAwait(false);
        }

        /// <summary>
        /// Signs in with a user name only, with no password, through the API's external login.
        /// </summary>
        public async Task DoExternalLogin(string UserName)
        {
            var loadingText = "";
            // Offline check comes first, so no loading dialog or API call happens without a
            // connection.
            if (await HttpService.IsConnected() == false)
            {
                var noConnection = await _translationService.GetString("UnableToLogInAsWereCurrentlyNotOnline", "Unable to log in, as we're currently not online").ConfigureAwait(false);
                Log.Warning("Attempting to log in, whilst being offline");
                UserDialogs.Instance.Alert(noConnection);
                return;
            }
            else
            {
                loadingText = await _translationService.GetString("Checking", "Checking").ConfigureAwait(false);
            }

            LoginResponse loginResult = new LoginResponse();

            // The loading dialog is disposed when the block ends, including on the early return
            // after a failure.
            using (UserDialogs.Instance.Loading(loadingText))
            {
                loginResult = await _apiService.ExternalLogin(UserName).ConfigureAwait(false);

                if (loginResult.Success == false)
                {
                    var errorText = await _translationService.GetString("SorryAnErrorOccured", "Sorry, an error occured").ConfigureAwait(false);

                    // The server code "invalid_grant" replaces the generic error with an
                    // invalid-credentials message; any other failure keeps the generic text.
                    if (loginResult.ErrorMessage == "invalid_grant")
                    {
                        errorText = await _translationService.GetString("InvalidCredentialsPleaseTryAgain", "Invalid Credentials. Please try again.").ConfigureAwait(false);
                    }

                    UserDialogs.Instance.Alert(errorText);
                    return;
                }
                // Login data is stored only on success, inside the first loading dialog.
                await _apiService.StoreLogin(loginResult).ConfigureAwait(false);
            }

            Log.Information("UserId {0} logged in", loginResult.UserId);

            loadingText = await _translationService.GetString("Loading", "Loading").ConfigureAwait(false);
            // Second loading dialog covers fetching translated content without a forced refresh
            // and opening MasterDetailViewModel.
            using (UserDialogs.Instance.Loading(loadingText))
            {
                await _translationService.GetContent(refresh: false).ConfigureAwait(false);
                await _navigationService.Navigate<MasterDetailViewModel>().ConfigureAwait(false);
            }
        }

        private readonly IAPIService _apiService;
        private readonly IMvxNavigationService _navigationService;
        private readonly ITranslationService _translationService;
        private readonly ISharedVariables _sharedVarsService;
        /// <summary>
        /// Set only in the constructor; may stay null, in which case locale changes and label
        /// refreshes are skipped.
        /// </summary>
        private readonly ILocalize Localizer = null;

        private string username;
        private string password;
        private string usernamePlaceHolder;
        private string passwordPlaceHolder;
        private string loginText;
        private FontAwesomeIcon loginIcon;
        private ClientConfiguration clientConfig;
        private ObservableCollection<LanguageModel> languages;
        private LanguageModel selectedLanguage;
    }
}

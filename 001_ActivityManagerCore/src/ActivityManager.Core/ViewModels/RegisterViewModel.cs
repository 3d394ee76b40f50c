/*
 * Drives an account registration screen: it holds the form fields as validatable values, loads the
 * labels and hierarchy choices, checks the input and sends it to the API. The constructor wires
 * the commands, resolves a localizer and builds each field with its rules. Initialize then fetches
 * the client configuration and picks a language, and ViewAppearing loads hierarchies and
 * translated labels each time the view is shown. Choosing a language reloads every label and
 * stores the choice in the client configuration through the shared-variables service. Registering
 * runs every field check, requires a connection, posts a model built from the field values and, on
 * success, navigates to the success view.
 */
using ActivityManager.Core.Models.ClientService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ActivityManager.Core.Models.Register;
using ActivityManager.Core.API.APIService;
using ActivityManager.Core.API.HttpClient;
using ActivityManager.Core.InternalServices;
using ActivityManager.Core.InternalServices.Localization;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.Models.Translation;
using ActivityManager.Core.Validation;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ActivityManager.Core.ViewModels
{
	/// <summary>
	/// The view binds to the ValidatableObject properties for input and to the *Text properties for
	/// labels; the confirmation fields exist only for validation and never go into the register
	/// request.
	/// </summary>
	public class RegisterViewModel : MvxViewModel
	{
        /// <summary>
        /// Each ValidatableObject field pairs a value entered by the user with the rules attached
        /// in AddValidations; InitializeFields creates them before any rule is added.
        /// </summary>
        private ValidatableObject<string> _forename;

        private ValidatableObject<string> _surname;

        private ValidatableObject<string> _emailAddress;

        private ValidatableObject<string> _confirmEmailAddress;

        private ValidatableObject<string> _password;

        private ValidatableObject<string> _confirmPassword;

        private ValidatableObject<bool> _hasAgreedToTerms;

        /// <summary>
        /// Filled from the API in ViewAppearing and replaced with a new collection on each
        /// appearance.
        /// </summary>
        private ObservableCollection<RegisterHierarchyModel> _hierarchies;

        /// <summary>
        /// Copied into RegisterModel when registering; it stays null until the view picks a
        /// hierarchy, because the property setter ignores null.
        /// </summary>
        private RegisterHierarchyModel _selectedHierarchy;

        /// <summary>
        /// The label texts here and below start null and are filled by ViewAppearing, then again by
        /// ChangeSelectedLanguage when the language changes.
        /// </summary>
        private string _registerText;

        private string _forenameText;

        private string _surnameText;

        private string _emailAddressText;

        private string _confirmEmailAddressText;

        private string _passwordText;

        private string _confirmPasswordText;

        private string _termsText;

        private string _privacyPolicyText;

        private string _hasAgreedToTermsText;

        private string _hierarchiesText;

        private readonly IAPIService _apiService;

        private readonly IMvxNavigationService _navigationService;

        private readonly ITranslationService _translationService;

        /// <summary>
        /// Receives the updated client configuration whenever a language is selected.
        /// </summary>
        private readonly ISharedVariables _sharedVarsService;

        /// <summary>
        /// Stays null when no implementation resolves; Initialize and ChangeSelectedLanguage both
        /// check for that before using it.
        /// </summary>
        private readonly ILocalize Localizer;

        /// <summary>
        /// Fetched in Initialize and given the chosen language code in ChangeSelectedLanguage, so
        /// it has to be loaded before any language is selected.
        /// </summary>
        private ClientConfiguration clientConfig;

        private ObservableCollection<LanguageModel> languages;

        /// <summary>
        /// Assigning it through the property, not this field, is what starts the locale change and
        /// label reload.
        /// </summary>
        private LanguageModel selectedLanguage;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="translationService">Translation service.</param>
        /// <param name="sharedVarsService">Shared variables service.</param>
        /// <param name="apiService">API service.</param>
        public RegisterViewModel(IMvxNavigationService navigationService, 
                                 ITranslationService translationService, ISharedVariables sharedVarsService,
                                 IAPIService apiService)
        {
            _navigationService = navigationService;
            _translationService = translationService;
            _sharedVarsService = sharedVarsService;
            _apiService = apiService;

            // The terms and privacy commands share one web view and differ only in the string they
            // pass to ShowWebView.
            BackCommand = new MvxAsyncCommand(ShowLandingView);
            RegisterCommand = new MvxAsyncCommand(AttemptRegister);
            SecretMenuCommand = new MvxAsyncCommand(ShowSecretMenu);
            TermsCommand = new MvxAsyncCommand(() => ShowWebView("Terms"));
            PrivacyCommand = new MvxAsyncCommand(() => ShowWebView("Privacy"));

            // These commands let the view validate a single field on its own; there is no command
            // for HasAgreedToTerms, which is checked only inside Validate.
            ValidateForenameCommand = new MvxCommand(() => ValidateForename());
            ValidateSurnameCommand = new MvxCommand(() => ValidateSurname());
            ValidateEmailAddressCommand = new MvxCommand(() => ValidateEmailAddress());
            ValidateConfirmEmailAddressCommand = new MvxCommand(() => ValidateConfirmEmailAddress());
            ValidatePasswordCommand = new MvxCommand(() => ValidatePassword());
            ValidateConfirmPasswordCommand = new MvxCommand(() => ValidateConfirmPassword());

            // On iOS and Android the localizer comes from Xamarin.Forms DependencyService;
            // elsewhere the MvvmCross container is tried, and TryResolve leaves Localizer null
            // when nothing is registered.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                Localizer = DependencyService.Get<ILocalize>();
            }
            else
            {
                Mvx.IoCProvider.TryResolve(out Localizer);
            }

            // The field objects must exist before AddValidations attaches rules to them, so these
            // two calls cannot swap places.
            InitializeFields();
            AddValidations();
        }

        /// <summary>
        /// Runs before the view is shown. The configuration is loaded before the language is
        /// picked, because setting SelectedLanguage starts ChangeSelectedLanguage, which writes
        /// into ClientConfig.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            ClientConfig = await _apiService.GetClientConfiguration().ConfigureAwait(false);

            Languages = new ObservableCollection<LanguageModel>(GetLanguages());

            if (Localizer != null)
            {
                CultureInfo cultureInfo = Localizer.GetCurrentCultureInfo();
                // The empty-name check protects the Substring call below, and selection is skipped
                // when there are no languages.
                if (Languages != null && Languages.Count > 0 && !string.IsNullOrEmpty(cultureInfo.Name))
                {
                    // Matches on the first two characters of the device culture: a culture of
                    // "en-US" gives "en", which is contained in "en-GB", so English (UK) is
                    // selected. If nothing matches, FirstOrDefault yields null and the setter
                    // leaves the selection unchanged.
                    SelectedLanguage = Languages.Where(l => l.Code.Contains(cultureInfo.Name.Substring(0, 2)))
                                                .FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Runs on every appearance, so the hierarchies and labels are fetched again each time; as
        /// an async void override it is not awaited by the framework, and the labels fill in after
        /// the view has appeared.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            List<RegisterHierarchyModel> hierarchies = await _apiService.GetHierarchies(false);
            Hierarchies = new ObservableCollection<RegisterHierarchyModel>(hierarchies);


            // Each label is looked up in turn by a key paired with English text; the same keys are
            // repeated in ChangeSelectedLanguage, so a new label must be added in both places.
            string translatedString = await _translationService.GetString("Register", "Register").ConfigureAwait(false);
            RegisterText = translatedString;
            translatedString = await _translationService.GetString("Forename", "Forename").ConfigureAwait(false);
            ForenameText = translatedString;
            translatedString = await _translationService.GetString("Surname", "Surname").ConfigureAwait(false);
            SurnameText = translatedString;
            translatedString = await _translationService.GetString("EmailAddress", "Email Address").ConfigureAwait(false);
            EmailAddressText = translatedString;
            translatedString = await _translationService.GetString("ConfirmEmailAddress", "Confirm Email Address").ConfigureAwait(false);
            ConfirmEmailAddressText = translatedString;
            translatedString = await _translationService.GetString("Password", "Password").ConfigureAwait(false);
            PasswordText = translatedString;
            translatedString = await _translationService.GetString("ConfirmPassword", "Confirm Password").ConfigureAwait(false);
            ConfirmPasswordText = translatedString;

            translatedString = await _translationService.GetString("SuggestedHierarchy", "Suggested Hierarchy").ConfigureAwait(false);
            HierarchiesText = translatedString;

            translatedString = await _translationService.GetString("TermsAndConditions", "Terms and Conditions").ConfigureAwait(false);
            TermsText = translatedString;
            translatedString = await _translationService.GetString("PrivacyPolicy", "Privacy Policy").ConfigureAwait(false);
            PrivacyPolicyText = translatedString;
            translatedString = await _translationService.GetString("AgreeToTheTermsAndConditions", "Agree to the Terms and Conditions").ConfigureAwait(false);
            HasAgreedToTermsText = translatedString;
        }

        /// <summary>
        /// Every field starts empty, or false for the terms flag, so that the rules and bindings
        /// never meet a null field object.
        /// </summary>
        private void InitializeFields()
        {
            Forename = new ValidatableObject<string>(string.Empty);
            Surname = new ValidatableObject<string>(string.Empty);
            EmailAddress = new ValidatableObject<string>(string.Empty);
            ConfirmEmailAddress = new ValidatableObject<string>(string.Empty);
            Password = new ValidatableObject<string>(string.Empty);
            ConfirmPassword = new ValidatableObject<string>(string.Empty);
            HasAgreedToTerms = new ValidatableObject<bool>(false);
        }

        /// <summary>
        /// Supplies the fixed language list; it has a single entry, so en-GB is the only language
        /// Initialize can select.
        /// </summary>
        private List<LanguageModel> GetLanguages()
        {
            return new List<LanguageModel>()
            {
                new LanguageModel()
                {
                    Code = "en-GB",
                    Name = "English (UK)",
                }
            };
        }

        public IMvxAsyncCommand BackCommand { get; private set; }

        public IMvxAsyncCommand RegisterCommand { get; private set; }

        public IMvxAsyncCommand SecretMenuCommand { get; private set; }

        public IMvxAsyncCommand TermsCommand { get; private set; }

        public IMvxAsyncCommand PrivacyCommand { get; private set; }

        // Commands
        public IMvxCommand ValidateForenameCommand { get; private set; }

        public IMvxCommand ValidateSurnameCommand { get; private set; }

        public IMvxCommand ValidateEmailAddressCommand { get; private set; }

        public IMvxCommand ValidateConfirmEmailAddressCommand { get; private set; }

        public IMvxCommand ValidatePasswordCommand { get; private set; }

        public IMvxCommand ValidateConfirmPasswordCommand { get; private set; }

        /// <summary>
        /// Each field gets a not-empty rule plus any format or match rules; these messages are
        /// plain English and do not go through the translation service.
        /// </summary>
        private void AddValidations()
        {
            Forename.IsRequired = true;
            Forename.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "A forename is required."
            });

            Surname.IsRequired = true;
            Surname.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "A surname is required."
            });

            EmailAddress.IsRequired = true;
            EmailAddress.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "An email address is required."
            });

            EmailAddress.Validations.Add(new EmailAddressRule<string>
            {
                ValidationMessage = "Email address needs to be valid"
            });

            ConfirmEmailAddress.IsRequired = true;
            ConfirmEmailAddress.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "A confirmation email address is required."
            });

            // The confirmation email carries the same emptiness and format checks as the email
            // itself, plus the match rule below.
            ConfirmEmailAddress.Validations.Add(new EmailAddressRule<string>
            {
                ValidationMessage = "Confirmation email address needs to be valid"
            });

            // CompareString takes the email value at setup time, before anything has been typed;
            // ValidateConfirmEmailAddress refreshes it before every check so the comparison uses
            // the current email.
            ConfirmEmailAddress.Validations.Add(new EqualStringRule<string>
            {
                CompareString = EmailAddress.Value,
                ValidationMessage = "Confirmation email address needs to match email address"
            });

            Password.IsRequired = true;
            Password.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "A password is required."
            });

            Password.Validations.Add(new PasswordStrengthRule<string>
            {
                ValidationMessage = "Your password needs to be at least 8 characters long, have at least 1 lowercase character, 1 uppercase character, 1 digit and a special character"
            });

            ConfirmPassword.IsRequired = true;
            ConfirmPassword.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "A confirmation password is required."
            });

            // Same setup-time capture as for the email; ValidateConfirmPassword points
            // CompareString at the current password before each check.
            ConfirmPassword.Validations.Add(new EqualStringRule<string>
            {
                CompareString = Password.Value,
                ValidationMessage = "Confirmation password needs to match password"
            });

            HasAgreedToTerms.IsRequired = true;
            HasAgreedToTerms.Validations.Add(new IsTrue<bool>()
            {
                ValidationMessage = "You need to agree to the terms and conditions"
            });
        }

        /// <summary>
        /// Runs local validation, then the connectivity check, then the request, then navigation. A
        /// validation failure returns without an alert or log entry, while the offline and
        /// server-error cases each log and show a translated alert before returning.
        /// </summary>
        private async Task AttemptRegister()
        {
            if (!Validate())
            {
                return;
            }

            // Checked only after validation passes, so field errors are reported even when the
            // device is offline.
            if (!await HttpService.IsConnected())
            {
                // The user sees a translated message while the log receives a fixed English
                // warning.
                string errMsg = await _translationService.GetString("UnableToRegisterAsWereCurrentlyNotOnline", "Unable to register, as we're currently not online").ConfigureAwait(false);
                Log.Warning($"Attempting to register, whilst being offline");
                UserDialogs.Instance.Alert(errMsg, null, null);
                return;
            }

            // Fetched before the request so the loading dialog can show translated text.
            string message = await _translationService.GetString("Sending", "Sending").ConfigureAwait(false);
            //Register the new account
            var user = new RegisterModel
            {
                Forename = Forename.Value,
                Surname = Surname.Value,
                EmailAddress = EmailAddress.Value,
                Password = Password.Value,
                HasAgreedToTerms = HasAgreedToTerms.Value,
                SelectedHierarchy = SelectedHierarchy
            };

            // RegisterModel carries only forename, surname, email, password, terms flag and
            // hierarchy; the two confirmation values served only for validation.
            HttpResponseMessage response = new HttpResponseMessage();
            // The loading dialog is disposed, and so closed, when the using block ends, right
            // after Register returns.
            using (UserDialogs.Instance.Loading(message))
            {
                response = await _apiService.Register((RegisterModel)user).ConfigureAwait(false);
            }

            // Only the response's reason phrase is logged; the user sees a general translated
            // message and stays on the form.
            if (!response.IsSuccessStatusCode)
            {
                string errorMessage = await _translationService.GetString("SorryAnErrorOccured", "Sorry, an error occured").ConfigureAwait(false);
                Log.Error(response.ReasonPhrase);
                UserDialogs.Instance.Alert(errorMessage, null, null);
                return;
            }

            // A second loading dialog covers the navigation to the success view and closes once
            // Navigate completes.
            message = await _translationService.GetString("Loading", "Loading").ConfigureAwait(false);
            using (UserDialogs.Instance.Loading(message))
            {
                await _navigationService.Navigate<RegisterSuccessViewModel>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Each check is stored in its own variable instead of being chained with &amp;&amp;, so
        /// every field is validated and updates its own error state even after an earlier one
        /// fails; the result is true only when all seven pass.
        /// </summary>
        private bool Validate()
        {
            bool isForenameValid = ValidateForename();
            bool isSurnameValid = ValidateSurname();
            bool isEmailAddressValid = ValidateEmailAddress();
            bool isConfirmEmailAddressValid = ValidateConfirmEmailAddress();
            bool isPasswordValid = ValidatePassword();
            bool isConfirmPasswordValid = ValidateConfirmPassword();
            bool isHasAgreedToTermsValid = ValidateHasAgreedToTerms();

            return isForenameValid && isSurnameValid && isEmailAddressValid && isConfirmEmailAddressValid && isPasswordValid && isConfirmPasswordValid && isHasAgreedToTermsValid;
        }

        /// <summary>
        /// Validates the forename.
        /// </summary>
        /// <returns>Whether the forename is valid.</returns>
        private bool ValidateForename()
        {
            return Forename.Validate();
        }

        /// <summary>
        /// Validates the surname.
        /// </summary>
        /// <returns>Whether the surname is valid.</returns>
        private bool ValidateSurname()
        {
            return Surname.Validate();
        }

        /// <summary>
        /// Validates the email address.
        /// </summary>
        /// <returns>Whether the email address is valid.</returns>
        private bool ValidateEmailAddress()
        {
            return EmailAddress.Validate();
        }

        /// <summary>
        /// Validates the confirm email address.
        /// </summary>
        /// <returns>Whether the confirm email address is valid.</returns>
        private bool ValidateConfirmEmailAddress()
        {
            var equalStringRule = ConfirmEmailAddress.Validations.OfType<EqualStringRule<string>>()
                                                    .Select(y => y)
                                                    .FirstOrDefault();
            if (equalStringRule != null)
            {
                equalStringRule.CompareString = EmailAddress.Value;
            }
            return ConfirmEmailAddress.Validate();
        }

        /// <summary>
        /// Validates the password.
        /// </summary>
        /// <returns>Whether the password is valid.</returns>
        private bool ValidatePassword()
        {
            return Password.Validate();
        }

        /// <summary>
        /// Validates the confirm password.
        /// </summary>
        /// <returns>Whether the confirm password is valid.</returns>
        private bool ValidateConfirmPassword()
        {
            // Same refresh as for the email confirmation, so a password changed after setup is
            // still compared correctly.
            var equalStringRule = ConfirmPassword.Validations.OfType<EqualStringRule<string>>()
                                                    .Select(y => y)
                                                    .FirstOrDefault();

            if (equalStringRule != null)
            {
                equalStringRule.CompareString = Password.Value;
            }

            return ConfirmPassword.Validate();
        }

        /// <summary>
        /// Called only from Validate, as no command exposes the terms check on its own.
        /// </summary>
        private bool ValidateHasAgreedToTerms()
        {
            return HasAgreedToTerms.Validate();
        }

        // Properties
        /// <summary>
        /// Gets or sets the register text.
        /// </summary>
        /// <value>The register text.</value>
        public string RegisterText
        {
            // These setters assign and raise PropertyChanged without comparing against the old
            // value, so bindings refresh on every assignment, even of the same text.
            get { return _registerText; }
            set
            {
                _registerText = value;
                RaisePropertyChanged(() => RegisterText);
            }
        }

        /// <summary>
        /// Gets or sets the forename.
        /// </summary>
        /// <value>The forename.</value>
        public ValidatableObject<string> Forename
        {
            get { return _forename; }
            set
            {
                _forename = value;
                RaisePropertyChanged(() => Forename);
            }
        }

        /// <summary>
        /// Gets or sets the forename text.
        /// </summary>
        /// <value>The forename text.</value>
        public string ForenameText
        {
            get { return _forenameText; }
            set
            {
                _forenameText = value;
                RaisePropertyChanged(() => ForenameText);
            }
        }

        /// <summary>
        /// Gets or sets the surname.
        /// </summary>
        /// <value>The surname.</value>
        public ValidatableObject<string> Surname
        {
            get { return _surname; }
            set
            {
                _surname = value;
                RaisePropertyChanged(() => Surname);
            }
        }

        /// <summary>
        /// Gets or sets the surname text.
        /// </summary>
        /// <value>The surname text.</value>
        public string SurnameText
        {
            get { return _surnameText; }
            set
            {
                _surnameText = value;
                RaisePropertyChanged(() => SurnameText);
            }
        }

        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        /// <value>The email address.</value>
        public ValidatableObject<string> EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                _emailAddress = value;
                RaisePropertyChanged(() => EmailAddress);
            }
        }

        /// <summary>
        /// Gets or sets the email address text.
        /// </summary>
        /// <value>The email address text.</value>
        public string EmailAddressText
        {
            get { return _emailAddressText; }
            set
            {
                _emailAddressText = value;
                RaisePropertyChanged(() => EmailAddressText);
            }
        }

        /// <summary>
        /// Gets or sets the confirm email address.
        /// </summary>
        /// <value>The confirm email address.</value>
        public ValidatableObject<string> ConfirmEmailAddress
        {
            get { return _confirmEmailAddress; }
            set
            {
                _confirmEmailAddress = value;
                RaisePropertyChanged(() => ConfirmEmailAddress);
            }
        }

        /// <summary>
        /// Gets or sets the confirm email address text.
        /// </summary>
        /// <value>The confirm email address text.</value>
        public string ConfirmEmailAddressText
        {
            get { return _confirmEmailAddressText; }
            set
            {
                _confirmEmailAddressText = value;
                RaisePropertyChanged(() => ConfirmEmailAddressText);
            }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public ValidatableObject<string> Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        /// <summary>
        /// Gets or sets the password text.
        /// </summary>
        /// <value>The password text.</value>
        public string PasswordText
        {
            get { return _passwordText; }
            set
            {
                _passwordText = value;
                RaisePropertyChanged(() => PasswordText);
            }
        }

        /// <summary>
        /// Gets or sets the confirm password.
        /// </summary>
        /// <value>The confirm password.</value>
        public ValidatableObject<string> ConfirmPassword
        {
            get { return _confirmPassword; }
            set
            {
                _confirmPassword = value;
                RaisePropertyChanged(() => ConfirmPassword);
            }
        }

        /// <summary>
        /// Gets or sets the confirm password text.
        /// </summary>
        /// <value>The confirm password text.</value>
        public string ConfirmPasswordText
        {
            get { return _confirmPasswordText; }
            set
            {
                _confirmPasswordText = value;
                RaisePropertyChanged(() => ConfirmPasswordText);
            }
        }

        /// <summary>
        /// Bound like the text fields, but holds a bool checked by the IsTrue rule that
        /// AddValidations attaches.
        /// </summary>
        public ValidatableObject<bool> HasAgreedToTerms
        {
            get
            {
                return _hasAgreedToTerms;
            }
            set
            {
                _hasAgreedToTerms = value;
                RaisePropertyChanged(() => HasAgreedToTerms);
            }
        }

        public string TermsText
        {
            get { return _termsText; }
            set
            {
                _termsText = value;
                RaisePropertyChanged(() => TermsText);
            }
        }

        public string PrivacyPolicyText
        {
            get { return _privacyPolicyText; }
            set
            {
                _privacyPolicyText = value;
                RaisePropertyChanged(() => PrivacyPolicyText);
            }
        }

        public string HasAgreedToTermsText
        {
            get { return _hasAgreedToTermsText; }
            set
            {
                _hasAgreedToTermsText = value;
                RaisePropertyChanged(() => HasAgreedToTermsText);
            }
        }

        public string HierarchiesText
        {
            get { return _hierarchiesText; }
            set
            {
                _hierarchiesText = value;
                RaisePropertyChanged(() => HierarchiesText);
            }
        }

        /// <summary>
        /// A new collection is assigned rather than the old one refilled, so bindings learn of the
        /// list through PropertyChanged and not through collection events.
        /// </summary>
        public ObservableCollection<RegisterHierarchyModel> Hierarchies
        {
            get { return _hierarchies; }
            set
            {
                _hierarchies = value;
                RaisePropertyChanged(() => Hierarchies);
            }
        }

        public RegisterHierarchyModel SelectedHierarchy
        {
            get { return _selectedHierarchy; }
            set
            {
                // Null assignments are dropped, so a selection, once made, can be changed but
                // never cleared through this property.
                if (value != null)
                {
                    _selectedHierarchy = value;
                    RaisePropertyChanged(() => SelectedHierarchy);
                }
            }
        }

        public ClientConfiguration ClientConfig
        {
            get { return clientConfig; }
            set
            {
                clientConfig = value;
                RaisePropertyChanged(() => ClientConfig);
            }
        }

        public ObservableCollection<LanguageModel> Languages
        {
            get { return languages; }
            set
            {
                languages = value;
                RaisePropertyChanged(() => Languages);
            }
        }

        public LanguageModel SelectedLanguage
        {
            get { return selectedLanguage; }
            set
            {
                // Null is ignored; any non-null value, even the one already selected, starts the
                // locale change and label reload again.
                if (value != null)
                {
                    selectedLanguage = value;
                    RaisePropertyChanged(() => SelectedLanguage);

                    // Started without await, so the setter returns before the labels and the
                    // stored configuration are updated.
                    ChangeSelectedLanguage();
                }
            }
        }

        /// <summary>
        /// Switches the localizer's culture first so the lookups that follow return text for the
        /// new language; without a localizer the labels stay as they are, but the configuration is
        /// still updated and saved.
        /// </summary>
        private async Task ChangeSelectedLanguage()
        {
            if (Localizer != null)
            {
                Localizer.SetLocale(new CultureInfo(SelectedLanguage.Code));
                string translatedString = await _translationService.GetString("Register", "Register").ConfigureAwait(false);
                RegisterText = translatedString;
                translatedString = await _translationService.GetString("Forename", "Forename").ConfigureAwait(false);
                ForenameText = translatedString;
                translatedString = await _translationService.GetString("Surname", "Surname").ConfigureAwait(false);
                SurnameText = translatedString;
                translatedString = await _translationService.GetString("EmailAddress", "Email Address").ConfigureAwait(false);
                EmailAddressText = translatedString;
                translatedString = await _translationService.GetString("ConfirmEmailAddress", "Confirm Email Address").ConfigureAwait(false);
                ConfirmEmailAddressText = translatedString;
                translatedString = await _translationService.GetString("Password", "Password").ConfigureAwait(false);
                PasswordText = translatedString;
                translatedString = await _translationService.GetString("ConfirmPassword", "Confirm Password").ConfigureAwait(false);
                ConfirmPasswordText = translatedString;
                translatedString = await _translationService.GetString("SuggestedHierarchy", "Suggested Hierarchy").ConfigureAwait(false);
                HierarchiesText = translatedString;
                translatedString = await _translationService.GetString("TermsAndConditions", "Terms and Conditions").ConfigureAwait(false);
                TermsText = translatedString;
                translatedString = await _translationService.GetString("PrivacyPolicy", "Privacy Policy").ConfigureAwait(false);
                PrivacyPolicyText = translatedString;
                translatedString = await _translationService.GetString("AgreeToTheTermsAndConditions", "Agree to the Terms And Conditions").ConfigureAwait(false);
                HasAgreedToTermsText = translatedString;
            }

            // Relies on ClientConfig having been loaded by Initialize; the changed configuration
            // is then handed to the shared-variables service.
            ClientConfig.LanguageSelected = SelectedLanguage.Code;
            await _sharedVarsService.SetClientConfig(ClientConfig);
        }

        /// <summary>
        /// Offers Logs and Reset in an action sheet; Logs opens LogViewModel, Reset calls ResetApp,
        /// and any other returned text does nothing.
        /// </summary>
        private async Task ShowSecretMenu()
        {
            string[] menu = { "Logs", "Reset" };

            string selectedMenu = await UserDialogs.Instance.ActionSheetAsync("Select Action", "Cancel", null, null, menu);
            if (selectedMenu.Equals("Logs", StringComparison.Ordinal))
            {
                await _navigationService.Navigate<LogViewModel>();
            }
            else if (selectedMenu.Equals("Reset", StringComparison.Ordinal))
            {
                await ResetApp();
            }
        }

        /// <summary>
        /// Shows the <see cref="TermsWebViewModel"/>.
        /// </summary>
        private async Task ShowWebView(string model)
        {
            // The string "Terms" or "Privacy" from the commands is handed to TermsWebViewModel as
            // its navigation parameter.
            await _navigationService.Navigate<TermsWebViewModel, string>(model).ConfigureAwait(false);
        }

        /// <summary>
        /// Shows the <see cref="LandingViewModel"/>.
        /// </summary>
        private async Task ShowLandingView()
        {
            // Backs BackCommand; ResetApp navigates to the same landing view.
            await _navigationService.Navigate<LandingViewModel>().ConfigureAwait(false);
        }

        /// <summary>
        /// Resets the app.
        /// </summary>
        private async Task ResetApp()
        {
            //Show the landing view model
            await _navigationService.Navigate<LandingViewModel>().ConfigureAwait(false);
        }
    }
}

/*
 * Loads the client configuration into a bindable property during initialization and exposes two
 * async commands for the view. One command navigates to LoginViewModel. The other shows an action
 * sheet and, depending on the choice, navigates to LogViewModel or LandingViewModel. ClientConfig
 * stays null until Initialize has finished awaiting the shared-variables service.
 */
using ActivityManager.Core.InternalServices.Shared;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;

namespace ActivityManager.Core.ViewModels
{
    public class RegisterSuccessViewModel : MvxViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ISharedVariables _sharedVarsService;

        public RegisterSuccessViewModel(IMvxNavigationService navigationService, ISharedVariables sharedVarsService)
        {
            _navigationService = navigationService;
            _sharedVarsService = sharedVarsService;
            // Both commands are created in the constructor, so bindings can find them before
            // Initialize runs.
            LoginCommand = new MvxAsyncCommand(ShowLoginViewModel);
            SecretMenuCommand = new MvxAsyncCommand(ShowSecretMenu);
        }

        public IMvxAsyncCommand LoginCommand { get; private set; }
        public IMvxAsyncCommand SecretMenuCommand { get; private set; }

        public override async Task Initialize()
        {
            await base.Initialize();

            // get the client config
            ClientConfig = await _sharedVarsService.GetClientConfig();
        }

        private Models.ClientService.ClientConfiguration clientConfig;
        public Models.ClientService.ClientConfiguration ClientConfig
        {
            get => clientConfig;
            set
            {
                clientConfig = value;
                // Raises a change notification so bound views refresh once Initialize assigns the
                // configuration asynchronously.
                RaisePropertyChanged(() => ClientConfig);
            }
        }

        private async Task ShowLoginViewModel()
        {
            await _navigationService.Navigate<LoginViewModel>().ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the Secret Menu.
        /// Gives the user the choice to view the logs or reset the app
        /// </summary>
        private async Task ShowSecretMenu()
        {
            string[] secretOptions = { "Logs", "Reset" };
            var response = await Acr.UserDialogs.UserDialogs.Instance.ActionSheetAsync("Select Action", "Cancel", null, null, secretOptions);
            // Ordinal comparison needs the exact option text from secretOptions. Picking "Cancel"
            // matches neither branch, so the method returns without navigating.
            if (response.Equals("Logs", StringComparison.Ordinal))
            {
                await _navigationService.Navigate<LogViewModel>();
            }
            else if (response.Equals("Reset", StringComparison.Ordinal))
            {
                await ResetApp();
            }
        }
        /// <summary>
        /// Reset here consists only of navigating to LandingViewModel. This method clears no stored
        /// values itself.
        /// </summary>
        private async Task ResetApp()
        {
            await _navigationService.Navigate<LandingViewModel>().ConfigureAwait(false);
        }
    }
}

/*
 * Drives a page that shows either the terms or the privacy web page, a loading indicator, or a
 * no-internet message, using three visibility flags. Prepare runs first with the navigation
 * parameter and builds the page URL. Initialize and then ViewAppearing each check connectivity and
 * set the flags. On iOS the web view shows at once, while other platforms keep the loading
 * indicator up until HasNavigationCompleted becomes true. BackCommand moves on to the registration
 * page.
 */
using ActivityManager.Core.API.HttpClient;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.ClientService;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ActivityManager.Core.ViewModels
{
    public class TermsWebViewModel : MvxViewModel<string, BaseModel>
    {
        bool _loadingVisible;
        bool _noInternetVisible;
        bool _webViewVisible;
        /// <summary>
        /// Once true, ChangeItemVisibility keeps the web view as the visible item whenever the
        /// property is set.
        /// </summary>
        bool _hasNavigationCompleted;

        private readonly IMvxNavigationService _navigationService;

        private ClientConfiguration clientConfig;

        public TermsWebViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
            // Back navigates forward to RegisterViewModel instead of closing this view model.
            BackCommand = new MvxAsyncCommand(ShowRegisterView);
        }

        public async override Task Initialize()
        {
            await base.Initialize();

            var IsConnected = await HttpService.IsConnected();
            // When offline, only the no-internet message is shown and the rest of the setup is
            // skipped.
            if (!IsConnected)
            {
                NoInternetVisible = true;
                LoadingVisible = false;
                WebViewVisible = false;
                return;
            }
            // When online, the loading indicator shows until ViewAppearing or a finished page load
            // reveals the web view.
            NoInternetVisible = false;
            LoadingVisible = true;
            WebViewVisible = false;
        }

        public async override void ViewAppearing()
        {
            base.ViewAppearing();

            // Connectivity is checked again each time the view appears, so the flags follow the
            // current network state.
            var IsConnected = await HttpService.IsConnected();
            if (!IsConnected)
            {
                NoInternetVisible = true;
                LoadingVisible = false;
                WebViewVisible = false;
                return;
            }

            // iOS shows the web view straight away, while other platforms keep the loading
            // indicator until HasNavigationCompleted is set.
            if (Device.RuntimePlatform == Device.iOS)
            {
                NoInternetVisible = false;
                LoadingVisible = false;
                WebViewVisible = true;
            }
            else
            {
                NoInternetVisible = false;
                LoadingVisible = true;
                WebViewVisible = false;
            }
        }

        public IMvxAsyncCommand BackCommand { get; private set; }

        public bool HasNavigationCompleted
        {
            get { return _hasNavigationCompleted; }
            set
            {
                _hasNavigationCompleted = value;
                RaisePropertyChanged(() => HasNavigationCompleted);
                // Setting the property to false leaves the flags as they are; only true changes
                // them.
                ChangeItemVisibility();
            }
        }

        private void ChangeItemVisibility()
        {
            if (HasNavigationCompleted)
            {
                NoInternetVisible = false;
                LoadingVisible = false;
                WebViewVisible = true;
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

        private WebViewSource _webViewSource;
        /// <summary>
        /// The string assigned in Prepare becomes a URL source through Xamarin.Forms' implicit
        /// conversion from string.
        /// </summary>
        public WebViewSource WebViewSource
        {
            get { return _webViewSource; }
            set
            {
                _webViewSource = value;
                RaisePropertyChanged(() => WebViewSource);
            }
        }

        public bool LoadingVisible
        {
            get { return _loadingVisible; }
            set
            {
                _loadingVisible = value;
                RaisePropertyChanged(() => LoadingVisible);
            }
        }

        public bool NoInternetVisible
        {
            get { return _noInternetVisible; }
            set
            {
                _noInternetVisible = value;
                RaisePropertyChanged(() => NoInternetVisible);
            }
        }

        public bool WebViewVisible
        {
            get { return _webViewVisible; }
            set
            {
                _webViewVisible = value;
                RaisePropertyChanged(() => WebViewVisible);
            }
        }

        public override void Prepare(string parameter)
        {
            if (!string.IsNullOrEmpty(parameter))
            {
                string endpoint = string.Empty;
                switch (parameter)
                {
                    case "Terms":
                        endpoint = "terms.html";
                        break;
                    case "Privacy":
                        endpoint = "privacy.html";
                        break;
                    default:
                        break;
                }
                WebViewSource = $"{"https://www.productsite.example"}/{endpoint}";
            }

        }

        async Task ShowRegisterView()
        {
            await _navigationService.Navigate<RegisterViewModel>().ConfigureAwait(false);
        }

        /// <summary>
        /// This handler has the shape of a WebView navigation event handler; setting
        /// HasNavigationCompleted hides the loading indicator and shows the page.
        /// </summary>
        private void WebViewNavigated(object sender, WebNavigatingEventArgs e)
        {
            HasNavigationCompleted = true;
        }

    }
}

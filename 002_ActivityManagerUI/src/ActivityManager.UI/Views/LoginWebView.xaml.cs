/*
 * Hosts an external login web page and passes the username it reports to the view model for
 * sign-in. The constructor points the web view at the login URL from the shared client
 * configuration and registers the callback. Each appearance applies the client theme and adds a
 * tappable top bar and a language picker to the grid's first row. Top bar taps are counted in a
 * field; the third one runs SecretMenuCommand and resets the count.
 */
using ActivityManager.Core.Constants;
using ActivityManager.Core.Converters;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.Models.ClientService;
using ActivityManager.Core.ViewModels;
using ActivityManager.UI.CustomControls;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(NoHistory = true, Animated = true)]
    public partial class LoginWebView : MvxContentPage
    {
        /// <summary>
        /// Taps on the top bar since the last reset; kept between appearances because it lives on
        /// the page.
        /// </summary>
        int TapCount = 0;
        public new LoginWebViewModel ViewModel
        {
            get => (LoginWebViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        public IMvxCommand TapCommand { get; private set; }

        public LoginWebView()
        {
            InitializeComponent();
            Mvx.IoCProvider.TryResolve<ISharedVariables>(out var services);
            var config = services.ClientConfig;
            webView.Source = config.ExternalLoginUrl;
            // The web view calls this action with a string, which goes to DoExternalLogin.
            webView.RegisterAction(data => DoExternalLogin(data));
            TapCommand = new MvxCommand(TapGestureRecognizer_Tapped);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            App.ChangeTheme(ViewModel.ClientConfig);
            BackgroundColor = (Color)Application.Current.Resources["primaryColor"];
            var toolbar = new TopBar { BindingContext = ViewModel.ClientConfig };
            toolbar.SetBinding(TopBar.CustomerLogoProperty, "CustomerLogo", BindingMode.OneWay);

            var tapGestureRecognizer = new TapGestureRecognizer { Command = TapCommand };
            toolbar.GestureRecognizers.Add(tapGestureRecognizer);
            // The toolbar sits at column 0, row 0 and spans both columns, so the picker added to
            // column 1 of the same row overlaps its right side.
            MainContent.Children.Add(toolbar, 0, 0);
            Grid.SetColumnSpan(toolbar, 2);

            Picker picker = new Picker
            {
                BindingContext = ViewModel
            };
            picker.SetBinding(IsVisibleProperty, new Binding("Languages", BindingMode.OneWay, new ListVisibilityConverter()));
            picker.Margin = new Thickness(0, 0, 10, 15);
            picker.VerticalOptions = LayoutOptions.End;
            // Two-way binding writes the user's choice back to SelectedLanguage on the view model.
            picker.SetBinding(Picker.SelectedItemProperty, "SelectedLanguage", BindingMode.TwoWay);
            picker.SetBinding(Picker.ItemsSourceProperty, "Languages", BindingMode.TwoWay);
            picker.TextColor = Color.Black;
            picker.BackgroundColor = Color.White;
            picker.WidthRequest = 100;

            MainContent.Children.Add(picker, 1, 0);
            // Only on iOS is the app colour set through the platform device service, posted to the
            // main thread.
            if (Device.RuntimePlatform == "iOS")
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DependencyService.Get<IDeviceService>().SetAppColor(false);
                });
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the hardware back button does not
            // leave this page.
            return true;
        }

        private void TapGestureRecognizer_Tapped()
        {
            TapCount++;
            // Example: taps count 1, 2, 3; on the third the command starts and the count returns
            // to 0.
            if (TapCount > 2)
            {
                ViewModel.SecretMenuCommand.ExecuteAsync();
                TapCount = 0;
            }
        }

        private async void DoExternalLogin(string username)
        {
            // Null or empty usernames skip the login call.
            if (!string.IsNullOrEmpty(username))
            {
                await ViewModel.DoExternalLogin(username);
            }
        }
    }
}

/*
 * Shows the client's external logout page in a web view and, when that page sends data back
 * through the registered action, hands it to the view model's external logout. Each time the page
 * appears, it applies the client theme and builds a top bar and a language picker in code, both
 * placed in row 0 of MainContent. Three taps on the top bar run the view model's secret menu
 * command. The hardware back button is swallowed, so the user stays on this page.
 */
using System;
using ActivityManager.Core.Converters;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.InternalServices.Localization;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.ViewModels;
using ActivityManager.UI.CustomControls;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(NoHistory = true, Animated = true)]
    public partial class LogoutWebView : MvxContentPage
    {
        	/// <summary>
        	/// Counts top bar taps since the last time the secret menu was triggered.
        	/// </summary>
        	private int TapCount;

        public LogoutWebView()
        {
            InitializeComponent();

            Mvx.TryResolve(out ISharedVariables sharedVariables);
            var clientConfig = sharedVariables.ClientConfig;

            // The logout address comes from the client configuration in the shared variables
            // resolved from the container.
            webView.Source = clientConfig.ExternalLogoutUrl;

            // Every string the web view sends back is passed on to DoLogout.
            webView.RegisterAction((data) => { DoLogout(data); });

            TapCommand = new MvxCommand(TapGestureRecognizer_Tapped);

        }

        public new LogoutWebViewModel ViewModel
        {
            get => (LogoutWebViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        public IMvxCommand TapCommand { get; private set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            App.ChangeTheme(ViewModel.ClientConfig);

            // Read after ChangeTheme so the page uses the primary colour of the theme just
            // applied.
            BackgroundColor = (Color)Application.Current.Resources["primaryColor"];

            var topBar = new TopBar { BindingContext = ViewModel.ClientConfig };
            topBar.SetBinding(TopBar.CustomerLogoProperty, "CustomerLogo", BindingMode.OneWay);

            var tapGesture = new TapGestureRecognizer
            {
                Command = TapCommand
            };
            topBar.GestureRecognizers.Add(tapGesture);
            MainContent.Children.Add(topBar, 0, 0);
            // The top bar spans both columns; the picker added at column 1 of the same row sits
            // over its right side.
            Grid.SetColumnSpan(topBar, 2);

            var languagePicker = new Picker()
            {
	            BindingContext = ViewModel,
                Margin = new Thickness(0,0,10,15)
            };
            // The converter derives the picker's visibility from the Languages list.
            languagePicker.SetBinding(IsVisibleProperty,
	            new Binding("Languages", BindingMode.OneWay, new ListVisibilityConverter()));
            languagePicker.VerticalOptions = LayoutOptions.End;
            languagePicker.SetBinding(Picker.SelectedItemProperty, "SelectedLanguage", BindingMode.TwoWay);
            languagePicker.SetBinding(Picker.ItemsSourceProperty, "Languages", BindingMode.TwoWay);
            languagePicker.TextColor = Color.Black;
            languagePicker.BackgroundColor = Color.White;
            languagePicker.WidthRequest = 100;

                MainContent.Children.Add(languagePicker, 1, 0);

            if (Device.RuntimePlatform == Device.iOS)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DependencyService.Get<IDeviceService>().SetAppColor(false);
                });
            }

        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so back navigation does not happen.
            return true;
        }

        private void TapGestureRecognizer_Tapped()
        {
	        TapCount++;
	        // Taps one and two only count up; the third makes TapCount 3, runs the command and
	        // starts the count again at zero.
	        if (TapCount > 2)
	        {
		        ViewModel.SecretMenuCommand.ExecuteAsync(null);
		        TapCount = 0;
	        }
        }

        /// <summary>
        /// Declared async void because the web view's registered action calls it and cannot await
        /// it.
        /// </summary>
        private async void DoLogout(string data)
        {
            await ViewModel.DoExternalLogout(data);
        }
    }
}

/*
 * Shows a landing page whose top bar displays the client logo and opens a hidden menu when tapped
 * three times. On each appearance it applies the client theme from the view model's ClientConfig
 * and builds a new TopBar bound to that config. It attaches the tap command created in the
 * constructor, so the constructor must run before OnAppearing. On iOS it also asks the platform
 * device service to set the app color. The back button is suppressed.
 */
using MvvmCross.Forms.Presenters.Attributes;
using ActivityManager.Core.ViewModels;
using MvvmCross.Commands;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ActivityManager.UI.CustomControls;
using ActivityManager.Core.InternalServices.DeviceService;
using System;

namespace ActivityManager.UI.Views
{
    [MvxContentPagePresentation(NoHistory = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingView : MvxContentPage
    {
        /// <summary>
        /// Counts taps on the logo bar and goes back to zero each time the menu command runs.
        /// </summary>
        private int TapCount;
        public LandingView()
        {
            InitializeComponent();
            TapCommand = new MvxCommand(TapGestureRecognizer_Tapped);
           
        }

        public new LandingViewModel ViewModel
        {
            get => (LandingViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs before the primaryColor resource is read for the page background.
            App.ChangeTheme(ViewModel.ClientConfig);

            BackgroundColor = (Color)Application.Current.Resources["primaryColor"];

            TopBar customerLogoTopBar = new TopBar()
            {
                BindingContext = ViewModel.ClientConfig,
            };

            // One-way binding, so the logo follows ClientConfig.CustomerLogo but the bar never
            // writes back.
            customerLogoTopBar.SetBinding(TopBar.CustomerLogoProperty, new Binding("CustomerLogo", BindingMode.OneWay));


            TapGestureRecognizer tapRecognizer = new TapGestureRecognizer()
            {
                Command = TapCommand
            };

            customerLogoTopBar.GestureRecognizers.Add(tapRecognizer);



            // Places the bar in row 0, column 0 of the grid, spanning both columns.
            MainContent.Children.Add(customerLogoTopBar, 0, 0);
            Grid.SetColumnSpan(customerLogoTopBar, 2);


            if(Device.RuntimePlatform == "iOS")
            {
                Device.BeginInvokeOnMainThread(async () => {
                    await DependencyService.Get<IDeviceService>().SetAppColor(false);
                });
            }
        }
        public IMvxCommand TapCommand { get; private set; }

        /// <summary>
        /// Handle Back Button on Android
        /// Doing this because we go to the Landing Screen, empty the stack and it would do a double back event
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the press, so Android takes no back navigation from this
            // page.
            return true;
        }

        private void TapGestureRecognizer_Tapped()
        {
            TapCount++;
            // Taps 1 and 2 only count; tap 3 makes TapCount 3, which runs the command and resets,
            // so every third tap opens the menu.
            if (TapCount > 2)
            {
                ViewModel.SecretMenuCommand.ExecuteAsync();
                TapCount = 0;
            }
        }
    }
}

/*
 * A client page that applies the client's theme when shown, adds a top bar bound to the client
 * configuration, and counts taps on that bar to run the view model's hidden-menu command. Back
 * presses are absorbed, so the page cannot be left with the back button.
 */
using ActivityManager.Core.Constants;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.ViewModels;
using ActivityManager.UI.CustomControls;
using MvvmCross.Commands;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(NoHistory = true)]
    public partial class ClientView : MvxContentPage
    {
        public ClientView()
        {
            InitializeComponent();
            // The command is created here so it exists before OnAppearing attaches it to the top
            // bar's tap recognizer.
            TapCommand = new MvxCommand(TapGestureRecognizer_Tapped);
        }

        public new ClientViewModel ViewModel
        {
            get => (ClientViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        public IMvxCommand TapCommand { get; private set; }

        int TapCount;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The theme is applied first so the primaryColor lookup below reads the client's
            // color.
            App.ChangeTheme(ViewModel.ClientConfig);
            BackgroundColor = (Color)Application.Current.Resources["primaryColor"];

            var topBar = new TopBar { BindingContext = ViewModel.ClientConfig };
            topBar.SetBinding(TopBar.CustomerLogoProperty, "CustomerLogo", BindingMode.OneWay);
            var topBarTap = new TapGestureRecognizer { Command = TapCommand };
            topBar.GestureRecognizers.Add(topBarTap);

            MainContent.Children.Add(topBar, 0, 0);
            Grid.SetColumnSpan(topBar, 2);

            if (Device.RuntimePlatform == "iOS")
                Device.BeginInvokeOnMainThread(async () => await DependencyService.Get<IDeviceService>().SetAppColor(false));

        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so nothing navigates away.
            return true;
        }

        void TapGestureRecognizer_Tapped()
        {
            TapCount++;
            // Taps 1 and 2 only count. Tap 3 runs the command and resets the count to 0. There is
            // no time limit, so taps spread over the page's lifetime still add up.
            if (TapCount > 2)
            {
                ViewModel.SecretMenuCommand.ExecuteAsync();
                TapCount = 0;
            }
        }
    }
}

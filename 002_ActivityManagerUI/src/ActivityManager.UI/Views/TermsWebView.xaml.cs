/*
 * Hosts a web page under a top bar: on each appearance it applies the view model's client
 * configuration as the theme, adds a top bar bound to that configuration, and on iOS adjusts the
 * app color. Finished web navigations flip a flag on the view model.
 */
using ActivityManager.Core.Constants;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.UI.CustomControls;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ActivityManager.Core.ViewModels;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(NoHistory = false, Animated = true)]
    public partial class TermsWebView : MvvmCross.Forms.Views.MvxContentPage
    {
        public TermsWebView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casting the base view model means any other view model type throws here.
        /// </summary>
        public new TermsWebViewModel ViewModel
        {
            get => (TermsWebViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs before the resource lookup below, so the background takes whatever primaryColor
            // this call leaves behind.
            App.ChangeTheme(ViewModel.ClientConfig);
            BackgroundColor = (Color)Application.Current.Resources["primaryColor"];
            var topBar = new TopBar() { BindingContext = ViewModel.ClientConfig };
            topBar.SetBinding(TopBar.CustomerLogoProperty, "CustomerLogo");
            // Places the bar in row 0, column 0, spanning both columns.
            MainContent.Children.Add(topBar, 0, 0);
            Grid.SetColumnSpan(topBar, 2);

            if (Device.RuntimePlatform == "iOS")
            {
                // Dispatched without awaiting, so OnAppearing returns before the color change
                // finishes.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DependencyService.Get<IDeviceService>().SetAppColor(false);
                });
            }
        }

        void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Set whatever e.Result reports, so failed navigations also count as completed.
            ViewModel.HasNavigationCompleted = true;
        }
    }
}

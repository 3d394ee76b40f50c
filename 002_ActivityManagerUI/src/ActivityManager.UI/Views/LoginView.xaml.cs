/*
 * Login page that, each time it appears, applies the client's theme, builds a top bar and a
 * language picker into the MainContent grid in code, and on iOS sets the app color through the
 * device service. Three taps on the top bar run the view model's secret menu command, and the
 * hardware back button is ignored.
 */
using System;
using ActivityManager.Core.Constants;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.ViewModels;
using MvvmCross.Commands;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ActivityManager.UI.CustomControls;
using ActivityManager.UI.Views;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(NoHistory = true, Animated = true)]
    public partial class LoginView : MvxContentPage
    {
        public new LoginViewModel ViewModel
        {
            // Throws InvalidCastException if the bound view model is not a LoginViewModel.
            get => (LoginViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
        public IMvxCommand TapCommand { get; private set; }
        public LoginView()
        {
            InitializeComponent();
            // Created here so the tap recognizer built in OnAppearing can reuse it.
            TapCommand = new MvxCommand(TapGestureRecognizer_Tapped);
        }

        /// <summary>
        /// Counts top-bar taps; it resets only after the secret menu fires.
        /// </summary>
        int TapCount = 0;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The theme has to change before primaryColor is read from the resources below.
            App.ChangeTheme(ViewModel.ClientConfig);
            //HACK: because the content page fully loses the applied theme color after navigating, SetDynamicResource does not re-apply the new color
            BackgroundColor = (Color)Application.Current.Resources["primaryColor"];

            //add header panel
            var topBar = new TopBar() { BindingContext = ViewModel.ClientConfig };
            topBar.SetBinding(TopBar.CustomerLogoProperty, "CustomerLogo");
            var tapGestureRecognizer = new TapGestureRecognizer() { Command = TapCommand };
            topBar.GestureRecognizers.Add(tapGestureRecognizer);
            
            MainContent.Children.Add(topBar, 0,0);
            // Row 0 spans both columns; the picker added later in column 1 sits over the bar's
            // right half.
            Grid.SetColumnSpan(topBar, 2);

            //add language selecion 
            var languagePicker = new CustomPicker { BindingContext = this.ViewModel };
            languagePicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("Languages", BindingMode.OneWay, new Core.Converters.ListVisibilityConverter()));
            languagePicker.VerticalOptions = LayoutOptions.CenterAndExpand;
            languagePicker.SetBinding(Picker.SelectedItemProperty, "SelectedLanguage");
            languagePicker.SetBinding(Picker.ItemsSourceProperty, "Languages");

            languagePicker.TextColor = Color.Black;
            languagePicker.BackgroundColor = Color.White;
            languagePicker.WidthRequest = 100;
            languagePicker.HorizontalOptions = LayoutOptions.CenterAndExpand;
            // The resource must hold an OnPlatform<Thickness> or this cast throws.
            languagePicker.Margin = (OnPlatform<Thickness>)Application.Current.Resources["statusBarMargin"];
            MainContent.Children.Add(languagePicker, 1, 0);

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Posted to the main thread and not awaited, so OnAppearing returns first.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DependencyService.Get<IDeviceService>().SetAppColor(false);
                });
            }
        }

        /// <summary>
        /// Returning true consumes the back press, so back never leaves this page.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;

        private void TapGestureRecognizer_Tapped()
        {
            this.TapCount++;
            // Taps one and two do nothing; the third gives 3 > 2, starts the command without
            // awaiting it and resets to 0.
            if (this.TapCount > 2)
            {
                ViewModel.SecretMenuCommand.ExecuteAsync();
                this.TapCount = 0;
            }
        }

    }
}

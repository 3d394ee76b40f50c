using ActivityManager.Core.Converters;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.ViewModels;
using ActivityManager.UI.CustomControls;
using MvvmCross.Commands;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    /// <summary>
    /// Register View 
    /// </summary>
    [MvxContentPagePresentationAttribute(NoHistory = false, Animated = true)]
    public partial class RegisterView : MvxContentPage
    {
        /// <summary>
        /// Tap counter for the top bar. It keeps its value across appearances of the same page
        /// instance and resets after every third tap.
        /// </summary>
        private int TapCount = 0;

        public new RegisterViewModel ViewModel
        {
            get => (RegisterViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        /// <summary>
        /// Tap command for Tap Gesture Recognizer on TopBar
        /// </summary>
        public IMvxCommand TapCommand { get; private set; }

        /// <summary>
        /// Register View constructor
        /// </summary>
        public RegisterView()
        {
            InitializeComponent();
            TapCommand = new MvxCommand(TapGestureRecognizer_Tapped);
        }

        /// <summary>
        /// Inital functions that need to be called after a view appears. It adds the topbar, changes color and language picker and ets the color of the status bar 
        /// </summary>
        protected override void OnAppearing()
        {
            // Must run before the page-specific setup, which adds its controls after the base
            // handling.
            base.OnAppearing();

            //Change primary color based on config
            App.ChangeTheme(this.ViewModel.ClientConfig);

            //Change backgroundcolor of the view
            this.BackgroundColor = (Color)Application.Current.Resources["primaryColor"];

            //Top bar
            var topBar = new TopBar() { BindingContext = this.ViewModel.ClientConfig };
            // The binding resolves against ClientConfig, not the view model, because the top bar's
            // BindingContext is set to ClientConfig.
            topBar.SetBinding(TopBar.CustomerLogoProperty, "CustomerLogo");

            //Gesture recognizer(Tap listener)
            var tapGestureRecognizer = new TapGestureRecognizer()
            {
                Command = TapCommand,
            };
            topBar.GestureRecognizers.Add(tapGestureRecognizer);

            //Add the Top bar with the gesture recognizer to the main content
            this.MainContent.Children.Add(topBar, 0, 0);
            // The bar spans both columns. The picker added into column 1 of row 0 later is drawn
            // above it there.
            Grid.SetColumnSpan(topBar, 2);

            //Create the language picker
            var languagePicker = new Picker
            {
                BindingContext = this.ViewModel,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0,0,10,15)
            };

            //Only show the language picker if there are more then 1 language
            languagePicker.SetBinding(IsVisibleProperty, new Binding("Languages", converter: new ListVisibilityConverter()));


            // TwoWay writes the user's choice back to SelectedLanguage on the view model.
            languagePicker.SetBinding(Picker.SelectedItemProperty, "SelectedLanguage", BindingMode.TwoWay);
            languagePicker.SetBinding(Picker.ItemsSourceProperty, "Languages");
            languagePicker.TextColor = Color.Black;
            languagePicker.BackgroundColor = Color.White;
            // This picker is aligned by VerticalOptions End and a fixed margin of 10 on the right
            // and 15 on the bottom. The login picker uses the statusBarMargin resource instead.
            languagePicker.WidthRequest = 100;

            //Add language picker to mainContetn
            this.MainContent.Children.Add(languagePicker, 1, 0);


            //Check if the platform is iOS since the logintextcolor does not work on iOS
            if (Device.RuntimePlatform == "iOS")
            {
                //Call the iOS set app color method to set the color to the correct color
                Device.BeginInvokeOnMainThread(async () => {
                    // Awaited inside the queued lambda, so OnAppearing has already returned when
                    // the colour is set.
                    await DependencyService.Get<IDeviceService>().SetAppColor(false);
                });
            }

        }



        /// <summary>
        /// This handler is used to listend to the user clicks on the topbar.
        /// When the user has clicked enought on the top bar the secret menu will open
        /// </summary>
        private void TapGestureRecognizer_Tapped()
        {
            //Add one for every click by the user
            TapCount++;

            //Check if the user has clicked the top bar enought
            if (TapCount > 2)
            {
                //Open the secret menu
                ViewModel.SecretMenuCommand.ExecuteAsync();

                //reset the count
                TapCount = 0;
            }
        }
    }
}

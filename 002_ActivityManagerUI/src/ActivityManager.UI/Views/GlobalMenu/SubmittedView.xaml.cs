/*
 * Detail page that swallows the back button and, each time it appears, applies the theme from the
 * view model's client config and, on iOS only, asks the device service to set the app color with
 * false.
 */
using System;
using System.Reactive.Linq;
using ActivityManager.Core;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile), MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Animated = true, NoHistory = false)]
    public partial class SubmittedView : MvxContentPage
    {
        public SubmittedView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Typed access to the base view model; the cast throws if a view model of another type is
        /// bound.
        /// </summary>
        public new SubmittedViewModel ViewModel { get => (SubmittedViewModel)base.ViewModel; set => base.ViewModel = value; }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page stays put.
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // ViewModel must already be bound when the page appears, because ClientConfig is read
            // from it.
            App.ChangeTheme(ViewModel.ClientConfig);

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Queued on the main thread, so OnAppearing returns without waiting for the color
                // change.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DependencyService.Get<IDeviceService>().SetAppColor(false);
                });
            }
        }
    }
}

/*
 * Code-behind for the menu page placed in the master pane. Each time it appears, it asks the view
 * model whether the user is a star admin and points the star-site button at the matching
 * navigation command.
 */
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using Plugin.FirebasePushNotification;
using ActivityManager.Core.ViewModels.GlobalMenu;

namespace ActivityManager.UI.Views.GlobalMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Master, Position = MasterDetailPosition.Master)]
    public partial class GlobalMenuView : MvvmCross.Forms.Views.MvxContentPage
    {
        public GlobalMenuView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            var vm = BindingContext as GlobalMenuViewModel;

            // This is checked again on every appearance, so a change in admin status takes effect
            // the next time the menu is shown.
            if (vm.IsUserStarAdmin())
            {
                StarSiteNavButton.Command = vm.NavigateToStarSiteCommand;
            }
            else
            {
                StarSiteNavButton.Command = vm.NavigateToNormalSiteCommand;
            }

            base.OnAppearing();
        }
    }
}

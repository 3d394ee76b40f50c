/*
 * Code-behind for a page that MvvmCross shows in the detail area of a master-detail layout; it
 * loads its compiled XAML and ignores the hardware back button.
 */
using ActivityManager.Core.Constants;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentationAttribute(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = false, Animated = true)]
    public partial class NotificationsView
    {
        public NotificationsView()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true tells Xamarin.Forms the press was handled, so the default back
            // navigation does not run.
            return true;
        }
    }
}

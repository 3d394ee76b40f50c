/*
 * Code-behind for a compiled XAML page that MvvmCross shows in the detail pane of a master-detail
 * layout, animated and kept in navigation history.
 */
using ActivityManager.Core.Constants;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ActivityManager.UI.CustomControls;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, NoHistory = false, Animated = true)]
    public partial class PriceEnquiryView : MvxContentPage
    {
        public PriceEnquiryView()
        {
            // Builds the controls declared in the page's XAML; without this call the page would
            // render empty.
            InitializeComponent();
        }
    }
}

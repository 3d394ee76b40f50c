/*
 * Code-behind for a XAML-compiled MvvmCross content page, shown animated in the detail area of a
 * master-detail page and kept in navigation history.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlFilePath("Views\\ActivityManager\\ActionsDetailsView.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = false, Animated = true)]
    public partial class ActionsDetailsView : MvxContentPage
    {
        public ActionsDetailsView()
        {
            // Builds the page's controls from the compiled XAML.
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for an MvvmCross Forms page shown in the detail area of a master-detail layout,
 * animated and kept in navigation history.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, Animated = true, NoHistory = false)]
    public partial class AgendaView : MvxContentPage
    {
        public AgendaView()
        {
            // Builds the page from its build-time compiled XAML; named controls stay unset until
            // this runs.
            InitializeComponent();
        }
    }
}

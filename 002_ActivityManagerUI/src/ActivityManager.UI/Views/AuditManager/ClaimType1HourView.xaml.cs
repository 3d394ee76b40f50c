/*
 * MvvmCross presents this page as the master-detail root, and its XAML is compiled at build time
 * rather than parsed at run time.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Root)]
    public partial class ClaimType1HourView : MvxContentPage
    {
        public ClaimType1HourView()
        {
            // Creates the page's controls from the paired XAML.
            InitializeComponent();
        }
    }
}

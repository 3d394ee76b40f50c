using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace ActivityManager.UI.Views
{
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, NoHistory = false, Animated = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateJobView : MvxContentPage
    {
        public CreateJobView()
        {
            InitializeComponent();
        }
    }
}

using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Forms.Presenters.Attributes.MvxMasterDetailPagePresentation(
    MasterDetailPosition.Detail,
    Animated = true,
    NoHistory = false)]
    public partial class QuestionView : MvvmCross.Forms.Views.MvxContentPage
    {
        public QuestionView()
        {
            InitializeComponent();
        }
    }
}

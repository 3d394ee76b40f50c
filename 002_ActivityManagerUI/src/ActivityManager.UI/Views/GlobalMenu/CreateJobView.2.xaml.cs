using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, NoHistory = false, Animated = true)]
  public partial class CreateJobView : MvxContentPage
  {
    public CreateJobView()
    {
      InitializeComponent();
    }
  }
}

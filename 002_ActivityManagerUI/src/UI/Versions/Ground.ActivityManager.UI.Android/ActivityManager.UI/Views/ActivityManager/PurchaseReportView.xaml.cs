using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = false, Animated = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchaseReportView : MvxContentPage
	{	
		public PurchaseReportView ()
		{
			InitializeComponent ();
        }
    }
}

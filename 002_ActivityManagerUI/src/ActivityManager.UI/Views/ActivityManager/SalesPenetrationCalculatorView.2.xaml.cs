using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, NoHistory = false, Animated = true, ViewModelType = typeof(SalesPenetrationCalculatorViewModel))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesPenetrationCalculatorView : MvxContentPage
    {
        public SalesPenetrationCalculatorView()
        {
            InitializeComponent();
        }
    }
}

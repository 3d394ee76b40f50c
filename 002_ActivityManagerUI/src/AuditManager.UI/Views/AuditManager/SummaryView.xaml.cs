using ActivityManager.Core.Common.Extensions;
using ActivityManager.Core.ViewModels.AuditManager;
using ActivityManager.UI.ViewModels.AuditManager;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;
using Microcharts;
using Microcharts.Forms;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, NoHistory = false, Animated = true)]
    public partial class SummaryView : MvxContentPage
    {

    }
}

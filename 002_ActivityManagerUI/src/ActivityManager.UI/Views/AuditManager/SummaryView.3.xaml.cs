using AnyForms.Data.Models.V3.Schema;
using AnyForms.Data.Models.V3.Schema.Forms;
using ActivityManager.Core.Services;
using ActivityManager.UI.ViewModels.AuditManager;
using ActivityManager.UI.Views.SyncDataOperations;
using ActivityManager.UI.Views.AuditManager.ReporterViews;
using Microcharts.Forms;
using Microcharts;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = false, Animated = true)]
    public partial class SummaryView : MvxContentPage
    {
    }
}

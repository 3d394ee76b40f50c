/*
 * Root detail page, presented by MvvmCross in the detail slot of the master-detail root, with
 * history kept and an animated transition.
 */
using ActivityManager.Core.InternalServices.Localization;
using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(
        MasterDetailPosition.Root,
        Position = MasterDetailPosition.Detail,
        NoHistory = false,
        Animated = true
    )]
    public partial class MainView : MvxContentPage
    {
        public MainView()
        {
            InitializeComponent();
            ((App)Xamarin.Forms.Application.Current).CurrentPage = Xamarin.Forms.Application.Current.MainPage;
        }


    }

}

/*
 * Loads the claims page's XAML and exposes its ClaimsViewModel with its own type; MvvmCross shows
 * it as the detail page, kept in the back stack since NoHistory is false.
 */
using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;

namespace ActivityManager.UI.Views
{
    /// <summary>The checklist: a warranty job's claims, each opening its checklist.</summary>
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, NoHistory = false)]
    public partial class ClaimsView
    {
        public ClaimsView()
        {
            InitializeComponent();
        }

        public new ClaimsViewModel ViewModel
        {
            get => (ClaimsViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;

namespace ActivityManager.UI.Views
{
    /// <summary>The job's profile fields: each title with its value to edit, saved by the footer's save button and the action bar's autosave.</summary>
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, NoHistory = false)]
    public partial class AuditDetailsView
    {
        public AuditDetailsView()
        {
            InitializeComponent();
        }

        public new AuditDetailsViewModel ViewModel
        {
            get => (AuditDetailsViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

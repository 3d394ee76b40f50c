using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;

namespace ActivityManager.UI.Views
{
    /// <summary>The tasks page: the day's jobs, the arrows to other days, add and sync.</summary>
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, NoHistory = false)]
    public partial class JobsView
    {
        public JobsView()
        {
            InitializeComponent();
        }

        public new JobsViewModel ViewModel
        {
            get => (JobsViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

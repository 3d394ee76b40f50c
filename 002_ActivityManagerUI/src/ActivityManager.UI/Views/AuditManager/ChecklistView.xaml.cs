using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;

namespace ActivityManager.UI.Views
{
    /// <summary>The checklist: the sections of the job or of a claim, each opening its questions.</summary>
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, NoHistory = false)]
    public partial class ChecklistView
    {
        public ChecklistView()
        {
            InitializeComponent();
        }

        public new ChecklistViewModel ViewModel
        {
            get => (ChecklistViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

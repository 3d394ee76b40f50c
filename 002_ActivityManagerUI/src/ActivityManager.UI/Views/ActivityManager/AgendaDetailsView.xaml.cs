using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;

namespace ActivityManager.UI.Views
{
    /// <summary>An agenda item's title and text, saved back to the agenda or left unsaved.</summary>
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, NoHistory = false)]
    public partial class AgendaDetailsView
    {
        public AgendaDetailsView()
        {
            InitializeComponent();
        }

        public new AgendaDetailsViewModel ViewModel
        {
            get => (AgendaDetailsViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

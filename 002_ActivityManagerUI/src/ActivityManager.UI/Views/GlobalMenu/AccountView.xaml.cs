using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;

namespace ActivityManager.UI.Views
{
    /// <summary>My Account: the user, language, version, sending logs, text update and clearing the cache.</summary>
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, NoHistory = false)]
    public partial class AccountView
    {
        public AccountView()
        {
            InitializeComponent();
        }

        public new AccountViewModel ViewModel
        {
            get => (AccountViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

/*
 * Loads the question list page's XAML and exposes its view model with its own type; the page is
 * shown as a detail page and kept in the back stack.
 */
using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;

namespace ActivityManager.UI.Views
{
    /// <summary>The checklist: a section's questions, each opening its question page.</summary>
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, NoHistory = false)]
    public partial class QuestionListView
    {
        public QuestionListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The getter and setter share one base value; the getter's cast throws if a view model of
        /// another type was set.
        /// </summary>
        public new QuestionListViewModel ViewModel
        {
            get => (QuestionListViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

/*
 * Declares a compiled-XAML page that MvvmCross shows animated in the master-detail detail pane,
 * keeping history, while blocking the hardware back button.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(
       Position = MasterDetailPosition.Detail,
            NoHistory = false,
            Animated = true
        )
    ]
    public partial class AttachmentsView : MvxContentPage
    {
        public AttachmentsView()
        {
            InitializeComponent();
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press handled, so Xamarin.Forms never pops this page.
            return true;
        } 
    }
}

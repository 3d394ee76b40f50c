/*
 * Code-behind for an MvvmCross Forms page whose XAML is compiled at build time.
 */
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogView : MvxContentPage
    {
        public LogView()
        {
            // Builds the XAML content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}

using System;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;

namespace ActivityManager.UI.Views
{
    /// <summary>The tasks shell: the menu (master) beside the current page (detail).</summary>
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Root, WrapInNavigationPage = false)]
    public class MasterDetailView : MvxMasterDetailPage
    {
        /// <summary>Opens or closes the menu.</summary>
        public static void ToggleClicked(object sender, EventArgs e)
        {
            if (Application.Current.MainPage is MasterDetailPage page)
                page.IsPresented = !page.IsPresented;
        }
    }
}

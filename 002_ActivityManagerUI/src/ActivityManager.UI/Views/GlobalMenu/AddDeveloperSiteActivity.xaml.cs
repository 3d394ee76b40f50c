/*
 * Code-behind for a page shown in the master-detail layout without a navigation-page wrapper; it
 * only wires control events once the XAML has loaded. Each text change in the five entries raises
 * a property-changed notification named after that entry, and each tap on the calendar list clears
 * its selection.
 */
using System;
using MvvmCross.Forms.Presenters.Attributes;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using ActivityManager.UI.Views.GlobalMenu;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(WrapInNavigationPage = false)]
    public partial class AddDeveloperSiteActivityView : MvvmCross.Forms.Views.MvxContentPage
    {
        public AddDeveloperSiteActivityView()
        {
            // Must run before the handlers below are attached, because it creates the named
            // controls they reference.
            InitializeComponent();
            CalendarIdCreate.ItemTapped += CalendarIdCreate_ItemTapped;

            // The notified name is the control's own name, for example "NameEntry", not a
            // view-model property.
            NameEntry.TextChanged += (sender, args) => { OnPropertyChanged(nameof(NameEntry)); };
            CustomerCodeEntry.TextChanged += (sender, args) => { OnPropertyChanged(nameof(CustomerCodeEntry)); };
            CustomerNameEntry.TextChanged += (sender, args) => { OnPropertyChanged(nameof(CustomerNameEntry)); };
            EmailEntry.TextChanged += (sender, args) => { OnPropertyChanged(nameof(EmailEntry)); };
            EmailEntry2.TextChanged += (sender, args) => { OnPropertyChanged(nameof(EmailEntry2)); };
        }

        void CalendarIdCreate_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // Clearing the selection after each tap removes the selected-item highlight.
            CalendarIdCreate.SelectedItem = null;
        }
    }
}

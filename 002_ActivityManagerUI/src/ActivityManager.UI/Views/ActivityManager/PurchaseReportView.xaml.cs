/*
 * Shows a purchase report page where tapping an expander collapses every entry with a different
 * description, then sizes the tapped expander's content to its rows. The handler reads the tapped
 * header's Description label, updates the view model's IsExpanded flags, rebinds the list and
 * resizes.
 */
using ActivityManager.Core.ViewModels;
using ActivityManager.UI.CustomControls;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using System.Linq;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, Position = MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, NoHistory = false, Animated = true)]
    public partial class PurchaseReportView : MvxContentPage
    {
        public PurchaseReportView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts the base view model, so reading it throws if another view model type is assigned.
        /// </summary>
        public new PurchaseReportViewModel ViewModel
        {
            get { return (PurchaseReportViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        private void OnTapped(object sender, EventArgs e)
        {
            Expander expander = sender as Expander;
            Grid purchaseLoyaltyDataGrid = expander.Header as Grid;
            CustomLabel descriptionLabel = purchaseLoyaltyDataGrid.FindByName<CustomLabel>("Description");
            foreach (var purchase in ViewModel.DisplayedPurchaseReportList)
            {
                // The inner pass runs only when some item matches the tapped label; matching items
                // keep their state.
                if (purchase.Description == descriptionLabel.Text)
                {
                    foreach (var item in ViewModel.DisplayedPurchaseReportList.ToList())
                    {
                        if (item.Description != descriptionLabel.Text)
                        {
                            item.IsExpanded = false;
                        }
                    }
                }
            }

            // Rebinding rebuilds the list items from the updated view model list.
            BindableLayout.SetItemsSource(PurchaseLoyaltyListView, ViewModel.DisplayedPurchaseReportList);
            StackLayout stackLayout = expander.Content.FindByName<StackLayout>("VolumeSoldListView");
            // Each row counts as 40 units, so 3 rows give 120.
            var totalHeight = (stackLayout.Children.Count * 40);
            expander.Content.HeightRequest = totalHeight;
            // Repeats the height on the main thread and re-measures the expander.
            Device.BeginInvokeOnMainThread(() =>
            {
                expander.Content.HeightRequest = totalHeight;
                expander.ForceUpdateSize();
            });
        }
    }
}

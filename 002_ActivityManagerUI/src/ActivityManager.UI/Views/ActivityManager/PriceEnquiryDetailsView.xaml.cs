/*
 * Code-behind for the price enquiry page; it only loads the XAML and exposes its view model with
 * its own type, shown as a detail page that stays in the back stack.
 */
using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;

namespace ActivityManager.UI.Views
{
    /// <summary>A price enquiry's brand, product, part numbers, competitor offer, quantity and message.</summary>
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, NoHistory = false)]
    public partial class PriceEnquiryDetailsView
    {
        public PriceEnquiryDetailsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides the base property with a cast, so the getter throws if a view model of another
        /// type was set.
        /// </summary>
        public new PriceEnquiryDetailsViewModel ViewModel
        {
            get => (PriceEnquiryDetailsViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

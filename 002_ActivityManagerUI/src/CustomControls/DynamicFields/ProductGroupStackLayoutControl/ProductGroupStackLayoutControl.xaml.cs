using System.Collections.Generic;
using System.Collections.ObjectModel;
using ActivityManager.Core.Models.OpportunityCalculator;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls.DynamicFields
{
    public partial class ProductGroupStackLayoutControl : StackLayout
    {
        public static readonly BindableProperty TabButtonsProperty =
            BindableProperty.Create(nameof(TabButtons), typeof(IEnumerable<string>), typeof(ProductGroupStackLayoutControl), propertyChanged: HandleTabButtonsPropertyChanged);

        public static readonly BindableProperty TabButtonVisibleProperty =
            BindableProperty.Create(nameof(TabButtonVisible), typeof(bool), typeof(ProductGroupStackLayoutControl), true, BindingMode.TwoWay, propertyChanged: HandleTabButtonVisiblePropertyChanged);
        public static readonly BindableProperty PresentationModelProperty =
            BindableProperty.Create(nameof(PresentationModel), typeof(ObservableCollection<OpportunityCalculatorPresentationModel>), typeof(ProductGroupStackLayoutControl), propertyChanged: HandlePresentationModelPropertyChanged);

        public static readonly BindableProperty AmountOfVehiclesProperty =
            BindableProperty.Create(nameof(AmountOfVehicles), typeof(int), typeof(ProductGroupStackLayoutControl), 0, BindingMode.TwoWay, propertyChanged: HandleAmountOfVehiclesPropertyChanged);
        public static readonly BindableProperty GroupPurchaseLoyaltyProperty =
            BindableProperty.Create(nameof(GroupPurchaseLoyalty), typeof(string), typeof(ProductGroupStackLayoutControl), null, BindingMode.TwoWay, propertyChanged: HandleGroupPurchaseLoyaltyPropertyChanged);
        public static readonly BindableProperty GroupActualYearProperty =
            BindableProperty.Create(nameof(GroupActualYear), typeof(string), typeof(ProductGroupStackLayoutControl), propertyChanged: HandleGroupActualYearPropertyChanged);
        public static readonly BindableProperty GroupActualMonthProperty =
            BindableProperty.Create(nameof(GroupActualMonth), typeof(string), typeof(ProductGroupStackLayoutControl), propertyChanged: HandleGroupActualMonthPropertyChanged);
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(ProductGroupStackLayoutControl), propertyChanged: HandleTitlePropertyChanged);
    }
}

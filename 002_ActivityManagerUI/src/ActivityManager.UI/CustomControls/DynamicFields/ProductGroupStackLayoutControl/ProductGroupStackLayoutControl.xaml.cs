/*
 * Bindable properties push their values into the child views that InitializeComponent builds, so
 * the fields it assigns in the constructor must exist before any changed handler runs. Title and
 * the three group figures are copied into their labels as raw strings. TabButtons rebuilds one
 * button per group name, and a click writes that button's index into the view model's
 * PositionSelected. PresentationModel becomes the source of the item stack, whose items come from
 * a template that calls back into the control. Changing AmountOfVehicles resets that source so
 * every item view is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ActivityManager.Core.Models.OpportunityCalculator;
using ActivityManager.Core.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls.DynamicFields
{
    public partial class ProductGroupStackLayoutControl : StackLayout
    {
        /// <summary>
        /// There is no default value, so no tabs exist until a value is set; setting null clears
        /// them.
        /// </summary>
        public static readonly BindableProperty TabButtonsProperty =
            BindableProperty.Create(nameof(TabButtons), typeof(IEnumerable<string>), typeof(ProductGroupStackLayoutControl), propertyChanged: HandleTabButtonsPropertyChanged);

        /// <summary>
        /// The default is true, like the grid's own IsVisible, so the handler only needs to run on
        /// a later change.
        /// </summary>
        public static readonly BindableProperty TabButtonVisibleProperty =
            BindableProperty.Create(nameof(TabButtonVisible), typeof(bool), typeof(ProductGroupStackLayoutControl), true, BindingMode.TwoWay, propertyChanged: HandleTabButtonVisiblePropertyChanged);
        public static readonly BindableProperty PresentationModelProperty =
            BindableProperty.Create(nameof(PresentationModel), typeof(ObservableCollection<OpportunityCalculatorPresentationModel>), typeof(ProductGroupStackLayoutControl), propertyChanged: HandlePresentationModelPropertyChanged);

        /// <summary>
        /// The handler ignores the value itself; any change re-renders the items.
        /// </summary>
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

        /// <summary>
        /// These are assigned once by InitializeComponent, and every changed handler below
        /// dereferences one of them.
        /// </summary>
        private StackLayout ProductGroupStack;
        private CustomLabel ComponentTitle;
        private Grid TabButtonGrid;
        private StackLayout GroupValueStack;
        private CustomLabel GroupLoyaltyTitle;
        private CustomLabel GroupLoyaltyLabel;
        private CustomLabel GroupActualMonthTitle;
        private CustomLabel GroupActualMonthLabel;
        private CustomLabel GroupActualYearTitle;
        private CustomLabel GroupActualYearLabel;
        private StackLayout PurchaseLoyaltyListView;

        public ProductGroupStackLayoutControl()
        {
            // This call must come first, because it creates the children and fills the fields that
            // the property handlers write to.
            InitializeComponent();
        }

        public IEnumerable<string> TabButtons { get => (IEnumerable<string>)GetValue(TabButtonsProperty); set => SetValue(TabButtonsProperty, value); }
        public bool TabButtonVisible { get => (bool)GetValue(TabButtonVisibleProperty); set => SetValue(TabButtonVisibleProperty, value); }
        public ObservableCollection<OpportunityCalculatorPresentationModel> PresentationModel { get => (ObservableCollection<OpportunityCalculatorPresentationModel>)GetValue(PresentationModelProperty); set => SetValue(PresentationModelProperty, value); }
        public int AmountOfVehicles { get => (int)GetValue(AmountOfVehiclesProperty); set => SetValue(AmountOfVehiclesProperty, value); }
        public string GroupPurchaseLoyalty { get => (string)GetValue(GroupPurchaseLoyaltyProperty); set => SetValue(GroupPurchaseLoyaltyProperty, value); }
        public string GroupActualYear { get => (string)GetValue(GroupActualYearProperty); set => SetValue(GroupActualYearProperty, value); }
        public string GroupActualMonth { get => (string)GetValue(GroupActualMonthProperty); set => SetValue(GroupActualMonthProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

        /// <summary>A tab per product group; a tab shows its group's items.</summary>
        private static void HandleTabButtonsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ProductGroupStackLayoutControl)bindable;
            // Clearing first keeps repeated assignments from stacking old buttons under the new
            // ones.
            control.TabButtonGrid.Children.Clear();
            var column = 0;
            // A null value is treated as an empty list, which leaves the grid empty.
            foreach (var group in (IEnumerable<string>)newValue ?? new List<string>())
            {
                // Each click handler needs its own copy of the index, because column keeps
                // changing; for names A, B and C, the tabs set PositionSelected to 0, 1 and 2, not
                // 3 each.
                var position = column;
                var tab = new CustomButton { Text = group };
                // If the binding context is any other type, the click does nothing.
                tab.Clicked += (s, e) => { if (control.BindingContext is OpportunityCalculatorViewModel calculator) calculator.PositionSelected = position; };
                Grid.SetColumn(tab, column++);
                control.TabButtonGrid.Children.Add(tab);
            }
        }

        private static void HandleTabButtonVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((ProductGroupStackLayoutControl)bindable).TabButtonGrid.IsVisible = (bool)newValue;

        /// <summary>
        /// A null collection gives a null items source, which leaves the stack with no item views.
        /// </summary>
        private static void HandlePresentationModelPropertyChanged(BindableObject bindable, object oldValue, object newValue) =>
            BindableLayout.SetItemsSource(((ProductGroupStackLayoutControl)bindable).PurchaseLoyaltyListView, (IEnumerable<OpportunityCalculatorPresentationModel>)newValue);

        /// <summary>The items' figures follow the number of vehicles: they are shown again.</summary>
        private static void HandleAmountOfVehiclesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ProductGroupStackLayoutControl)bindable;
            // Setting the same collection again would not count as a change, so the source is
            // first set to null; this removes the old item views, and the next line builds them
            // afresh.
            BindableLayout.SetItemsSource(control.PurchaseLoyaltyListView, null);
            BindableLayout.SetItemsSource(control.PurchaseLoyaltyListView, control.PresentationModel);
        }

        /// <summary>
        /// The string is assigned as it is, with no number formatting applied here.
        /// </summary>
        private static void HandleGroupPurchaseLoyaltyPropertyChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((ProductGroupStackLayoutControl)bindable).GroupLoyaltyLabel.Text = (string)newValue;

        private static void HandleGroupActualYearPropertyChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((ProductGroupStackLayoutControl)bindable).GroupActualYearLabel.Text = (string)newValue;

        private static void HandleGroupActualMonthPropertyChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((ProductGroupStackLayoutControl)bindable).GroupActualMonthLabel.Text = (string)newValue;

        private static void HandleTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((ProductGroupStackLayoutControl)bindable).ComponentTitle.Text = (string)newValue;

        /// <summary>A product group of the list: its figures, opened from its header.</summary>
        private sealed class PurchaseLoyaltyItemTemplate
        {
            internal object[] parentValues;
            internal ProductGroupStackLayoutControl root;

            /// <summary>
            /// The DataTemplate invokes this once for each item it renders, so every item gets a
            /// new view from the control.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateProductGroupView();
        }

        /// <summary>
        /// The content of a product group is its average-values view.
        /// </summary>
        private object CreateProductGroupContentView() => CreateAverageValuesView();

        /// <summary>Opening a product group closes the others.</summary>
        private void OnTapped(object sender, EventArgs e)
        {
            // The tapped view's binding context identifies the opened item; a sender that is not a
            // BindableObject gives null.
            var opened = (sender as BindableObject)?.BindingContext;
            // Only item views shaped as a Frame holding a Grid whose first child is an Expander
            // are collapsed; views of any other shape, and the opened item's own view, keep their
            // state.
            foreach (var view in PurchaseLoyaltyListView.Children)
                if (view.BindingContext != opened && view is Frame frame && frame.Content is Grid grid && grid.Children.FirstOrDefault() is Expander other)
                    other.IsExpanded = false;
        }
    }
}

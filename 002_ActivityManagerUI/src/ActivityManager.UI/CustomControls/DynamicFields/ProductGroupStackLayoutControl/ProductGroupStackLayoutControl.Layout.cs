/*
 * Builds the control in code: a bound title, a tab grid, three titled figures and a templated item
 * list.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.CustomControls.DynamicFields;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ProductGroupStackLayoutControl : StackLayout, INotifyPropertyChanged
{
    private void InitializeComponent()
    {
        var componentTitle = new CustomLabel();
        var tabButtonGrid = new Grid();
        var groupLoyaltyTitle = new CustomLabel();
        var groupLoyaltyLabel = new CustomLabel();
        var loyaltyStack = new StackLayout();
        var groupActualMonthTitle = new CustomLabel();
        var groupActualMonthLabel = new CustomLabel();
        var actualMonthStack = new StackLayout();
        var groupActualYearTitle = new CustomLabel();
        var groupActualYearLabel = new CustomLabel();
        var actualYearStack = new StackLayout();
        var groupValueStack = new StackLayout();
        var itemTemplate = new DataTemplate();
        var purchaseLoyaltyListView = new StackLayout();

        INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);

        void Register(string name, Element element)
        {
            nameScope.RegisterName(name, element);
            if (element.StyleId == null)
            {
                element.StyleId = name;
            }
        }

        Register("ProductGroupStack", this);
        Register("ComponentTitle", componentTitle);
        Register("TabButtonGrid", tabButtonGrid);
        Register("GroupValueStack", groupValueStack);
        Register("GroupLoyaltyTitle", groupLoyaltyTitle);
        Register("GroupLoyaltyLabel", groupLoyaltyLabel);
        Register("GroupActualMonthTitle", groupActualMonthTitle);
        Register("GroupActualMonthLabel", groupActualMonthLabel);
        Register("GroupActualYearTitle", groupActualYearTitle);
        Register("GroupActualYearLabel", groupActualYearLabel);
        Register("PurchaseLoyaltyListView", purchaseLoyaltyListView);

        ProductGroupStack = this;
        ComponentTitle = componentTitle;
        TabButtonGrid = tabButtonGrid;
        GroupValueStack = groupValueStack;
        GroupLoyaltyTitle = groupLoyaltyTitle;
        GroupLoyaltyLabel = groupLoyaltyLabel;
        GroupActualMonthTitle = groupActualMonthTitle;
        GroupActualMonthLabel = groupActualMonthLabel;
        GroupActualYearTitle = groupActualYearTitle;
        GroupActualYearLabel = groupActualYearLabel;
        PurchaseLoyaltyListView = purchaseLoyaltyListView;

        HorizontalOptions = LayoutOptions.FillAndExpand;
        Padding = new Thickness(0d);
        Margin = new Thickness(0d);

        componentTitle.HorizontalOptions = LayoutOptions.Center;
        componentTitle.Margin = new Thickness(0, 5, 0, 5);
        componentTitle.VerticalOptions = LayoutOptions.Start;
        componentTitle.FontSize = Device.GetNamedSize(NamedSize.Large, componentTitle);
        componentTitle.SetBinding(Label.TextProperty, new Binding("Title", BindingMode.OneWay));
        Children.Add(componentTitle);

        tabButtonGrid.Padding = new Thickness(20);
        tabButtonGrid.ColumnDefinitions = new ColumnDefinitionCollection
        {
            new ColumnDefinition { Width = GridLength.Star },
            new ColumnDefinition { Width = GridLength.Star }
        };
        tabButtonGrid.RowDefinitions = new RowDefinitionCollection
        {
            new RowDefinition { Height = GridLength.Auto }
        };
        Children.Add(tabButtonGrid);

        groupValueStack.Orientation = StackOrientation.Horizontal;
        groupValueStack.Margin = new Thickness(0, 0, 0, 10);
        groupValueStack.Padding = new Thickness(10, 0);
        groupValueStack.HorizontalOptions = LayoutOptions.FillAndExpand;
        groupValueStack.VerticalOptions = LayoutOptions.CenterAndExpand;

        loyaltyStack.Orientation = StackOrientation.Vertical;
        loyaltyStack.HorizontalOptions = LayoutOptions.CenterAndExpand;
        loyaltyStack.VerticalOptions = LayoutOptions.FillAndExpand;
        groupLoyaltyTitle.VerticalOptions = LayoutOptions.CenterAndExpand;
        groupLoyaltyTitle.HorizontalOptions = LayoutOptions.StartAndExpand;
        groupLoyaltyTitle.TextColor = (Color)Application.Current.Resources["labelTextColor"];
        groupLoyaltyTitle.FontSize = Device.GetNamedSize(NamedSize.Default, groupLoyaltyTitle);
        loyaltyStack.Children.Add(groupLoyaltyTitle);
        groupLoyaltyLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
        groupLoyaltyLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
        groupLoyaltyLabel.SetBinding(Label.TextProperty, new Binding("GroupPurchaseLoyalty", BindingMode.OneWay, stringFormat: "{0:F2}%"));
        groupLoyaltyLabel.TextColor = (Color)Application.Current.Resources["labelTextColor"];
        groupLoyaltyLabel.FontSize = Device.GetNamedSize(NamedSize.Default, groupLoyaltyLabel);
        loyaltyStack.Children.Add(groupLoyaltyLabel);
        groupValueStack.Children.Add(loyaltyStack);

        actualMonthStack.Orientation = StackOrientation.Vertical;
        actualMonthStack.HorizontalOptions = LayoutOptions.CenterAndExpand;
        actualMonthStack.VerticalOptions = LayoutOptions.FillAndExpand;
        groupActualMonthTitle.VerticalOptions = LayoutOptions.CenterAndExpand;
        groupActualMonthTitle.HorizontalOptions = LayoutOptions.StartAndExpand;
        groupActualMonthTitle.TextColor = (Color)Application.Current.Resources["labelTextColor"];
        groupActualMonthTitle.FontSize = Device.GetNamedSize(NamedSize.Default, groupActualMonthTitle);
        actualMonthStack.Children.Add(groupActualMonthTitle);
        groupActualMonthLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
        groupActualMonthLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
        groupActualMonthLabel.SetBinding(Label.TextProperty, new Binding("GroupActualMonth", BindingMode.OneWay, stringFormat: "{0:C2}"));
        groupActualMonthLabel.TextColor = (Color)Application.Current.Resources["labelTextColor"];
        groupActualMonthLabel.FontSize = Device.GetNamedSize(NamedSize.Default, groupActualMonthLabel);
        actualMonthStack.Children.Add(groupActualMonthLabel);
        groupValueStack.Children.Add(actualMonthStack);

        actualYearStack.Orientation = StackOrientation.Vertical;
        actualYearStack.HorizontalOptions = LayoutOptions.CenterAndExpand;
        actualYearStack.VerticalOptions = LayoutOptions.FillAndExpand;
        groupActualYearTitle.VerticalOptions = LayoutOptions.CenterAndExpand;
        groupActualYearTitle.HorizontalOptions = LayoutOptions.StartAndExpand;
        groupActualYearTitle.TextColor = (Color)Application.Current.Resources["labelTextColor"];
        groupActualYearTitle.FontSize = Device.GetNamedSize(NamedSize.Default, groupActualYearTitle);
        actualYearStack.Children.Add(groupActualYearTitle);
        groupActualYearLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
        groupActualYearLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
        groupActualYearLabel.SetBinding(Label.TextProperty, new Binding("GroupActualYear", BindingMode.OneWay, stringFormat: "{0:C2}"));
        groupActualYearLabel.TextColor = (Color)Application.Current.Resources["labelTextColor"];
        groupActualYearLabel.FontSize = Device.GetNamedSize(NamedSize.Default, groupActualYearLabel);
        actualYearStack.Children.Add(groupActualYearLabel);
        groupValueStack.Children.Add(actualYearStack);
        Children.Add(groupValueStack);

        purchaseLoyaltyListView.Margin = new Thickness(5);
        purchaseLoyaltyListView.HorizontalOptions = LayoutOptions.FillAndExpand;
        purchaseLoyaltyListView.VerticalOptions = LayoutOptions.FillAndExpand;
        purchaseLoyaltyListView.BackgroundColor = Color.Transparent;
        purchaseLoyaltyListView.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("PresentationModel"));
        ((IDataTemplate)itemTemplate).LoadTemplate = new PurchaseLoyaltyItemTemplate
        {
            parentValues = new object[] { itemTemplate, purchaseLoyaltyListView, this },
            root = this
        }.LoadDataTemplate;
        BindableLayout.SetItemTemplate(purchaseLoyaltyListView, itemTemplate);
        Children.Add(purchaseLoyaltyListView);
    }
}

/*
 * Builds the new-task form entirely in code: a three-row grid holding an action bar, a scrolling
 * form and a curved footer. Every control binds by property name to the page's binding context, so
 * which fields show, the pickers' lists and selections, and all entered values live there, not in
 * the page. Shared factory helpers give labels, entries, search bars, pickers and time pickers the
 * same pattern of a visibility flag plus a value binding. Platform switches choose the calendar
 * height and the time picker text color.
 */
using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using Plugin.FirebasePushNotification;
using System;
using System.Globalization;
using ActivityManager.Core.Behaviors;
using ActivityManager.Core.Effects;
using ActivityManager.Core.InternalServices.Translation;
using ActivityManager.UI.CustomControls;
using CustomCalendar = ActivityManager.UI.CustomControls.Calendar;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = false, Animated = true)]
    public partial class CreateJobView : MvvmCross.Forms.Views.MvxContentPage
    {
        /// <summary>
        /// Set to this page during construction; the two time picker fields hold the From and To
        /// pickers that CreateTimePicker returns.
        /// </summary>
        private CreateJobView CreateJobPage;
        private TimePicker TimePickerTimeFrom;
        private TimePicker TimePickerTimeTo;

        /// <summary>
        /// Calls the private InitializeComponent below, which builds the visual tree in code rather
        /// than loading markup.
        /// </summary>
        public CreateJobView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The action bar and footer row heights bind to application resources, using the resource
        /// as the binding source, and the middle star row takes the remaining space. Fields appear
        /// in the order they are added, and each group shows or hides on its own boolean flag.
        /// </summary>
        private void InitializeComponent()
        {
            CreateJobPage = this;
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = (Color)GetResource("primaryColor");

            var grid = new Grid();

            var actionBarRow = new RowDefinition();
            actionBarRow.SetBinding(RowDefinition.HeightProperty, new Binding(".", source: GetResource("actionBarHeight")));
            grid.RowDefinitions.Add(actionBarRow);
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            var footerRow = new RowDefinition();
            footerRow.SetBinding(RowDefinition.HeightProperty, new Binding(".", source: GetResource("footerBarHeight")));
            grid.RowDefinitions.Add(footerRow);

            var actionBar = new CustomActionBar();
            Grid.SetRow(actionBar, 0);
            actionBar.SetBinding(CustomActionBar.ActionBarButtonsProperty, new Binding("ActionButtons", BindingMode.OneWay));
            grid.Children.Add(actionBar);

            var stack = new StackLayout();

            var titleLabel = new CustomLabel
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 15, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                Text = Translate("NewTask")
            };
            titleLabel.FontSize = Device.GetNamedSize(NamedSize.Large, titleLabel);
            stack.Children.Add(titleLabel);

            stack.Children.Add(CreateFieldLabel("ActivityVisible", "Activity", new Thickness(10, 5, 10, 0)));
            stack.Children.Add(CreateSearchBar(null, null, "SearchActivities", "ActivityTextChangedCommand"));
            stack.Children.Add(CreatePicker("ActivityVisible", "Description", "FilteredActivities", "SelectedActivity"));

            stack.Children.Add(CreateFieldLabel("DealerVisible", "Retailer", new Thickness(10, 5, 10, 0)));
            stack.Children.Add(CreateSearchBar("DealerVisible", "SearchDealerText", "SearchRetailers", "DealerTextChangedCommand"));
            stack.Children.Add(CreatePicker("DealerVisible", "DealerName", "FilteredDealers", "SelectedDealer"));

            stack.Children.Add(CreateFieldLabel("CustomerVisible", "Customer", new Thickness(10, 5, 10, 0)));
            stack.Children.Add(CreateSearchBar("CustomerVisible", "SearchCustomerText", "SearchCustomers", "CustomerTextChangedCommand"));
            stack.Children.Add(CreatePicker("CustomerVisible", "DropdownText", "FilteredCustomers", "SelectedCustomer"));

            var noCustomerLabel = new CustomLabel
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                Text = Translate("NoCustomersForSelectedRetailer")
            };
            noCustomerLabel.FontSize = Device.GetNamedSize(NamedSize.Small, noCustomerLabel);
            noCustomerLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoCustomerVisible", BindingMode.OneWay));
            stack.Children.Add(noCustomerLabel);

            stack.Children.Add(CreateFieldLabel("CustomerFieldsVisible", "CustomerName", new Thickness(10, 40, 10, 0)));
            stack.Children.Add(CreateFieldEntry("CustomerFieldsVisible", "CustomerName"));
            stack.Children.Add(CreateFieldLabel("CustomerFieldsVisible", "Street", new Thickness(10, 5, 10, 0)));
            stack.Children.Add(CreateFieldEntry("CustomerFieldsVisible", "Street"));
            stack.Children.Add(CreateFieldLabel("CustomerFieldsVisible", "City", new Thickness(10, 5, 10, 0)));
            stack.Children.Add(CreateFieldEntry("CustomerFieldsVisible", "City"));
            stack.Children.Add(CreateFieldLabel("CustomerFieldsVisible", "PostCode", new Thickness(10, 5, 10, 0)));
            stack.Children.Add(CreateFieldEntry("CustomerFieldsVisible", "Postcode"));
            stack.Children.Add(CreateFieldLabel("CustomerAccountCodeVisible", "CustomerAccountCode", new Thickness(10, 5, 10, 0)));
            stack.Children.Add(CreateFieldEntry("CustomerAccountCodeVisible", "AccountCode"));
            stack.Children.Add(CreateFieldLabel("CustomerFieldsVisible", "CustomerType", new Thickness(10, 5, 10, 0)));

            var customerTypeLabel = new CustomLabel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0)
            };
            customerTypeLabel.SetBinding(VisualElement.IsVisibleProperty, "CustomerFieldsVisible");
            customerTypeLabel.SetBinding(Label.TextProperty, new Binding("CustomerType", BindingMode.TwoWay));
            stack.Children.Add(customerTypeLabel);

            stack.Children.Add(CreateFieldLabel("CustomerFieldsVisible", "ContactForename", new Thickness(10, 5, 10, 0)));
            stack.Children.Add(CreateFieldEntry("CustomerFieldsVisible", "ContactForename"));
            stack.Children.Add(CreateFieldLabel("CustomerFieldsVisible", "ContactSurname", new Thickness(10, 5, 10, 0)));
            stack.Children.Add(CreateFieldEntry("CustomerFieldsVisible", "ContactSurname"));
            stack.Children.Add(CreateFieldLabel("CustomerFieldsVisible", "ContactEmailAddress", new Thickness(10, 5, 10, 0)));
            stack.Children.Add(CreateFieldEntry("CustomerFieldsVisible", "ContactEmail"));
            stack.Children.Add(CreateFieldLabel("CustomerFieldsVisible", "ContactPhoneNumber", new Thickness(10, 5, 10, 0)));
            stack.Children.Add(CreateFieldEntry("CustomerFieldsVisible", "ContactPhone"));

            stack.Children.Add(CreateFieldLabel("RestOfFieldsVisible", "DateOfVisit", new Thickness(10, 40, 10, 0)));

            var calendar = new CustomCalendar
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                SelectedBackgroundColor = (Color)GetResource("buttonBackgroundColor"),
                DatesTextColor = (Color)GetResource("labelTextColor"),
                DatesTextColorOutsideMonth = (Color)GetResource("labelTextColor"),
                WeekdaysTextColor = (Color)GetResource("labelTextColor"),
                TitleLabelTextColor = (Color)GetResource("labelTextColor"),
                BackgroundColor = Color.Transparent,
                HeightRequest = GetCalendarHeight()
            };
            calendar.SetBinding(VisualElement.IsVisibleProperty, "RestOfFieldsVisible");
            calendar.SetValue(CustomCalendar.StartDayProperty, DayOfWeek.Monday);
            calendar.SetBinding(CustomCalendar.SelectedDateProperty, new Binding("NewAppointmentDate", BindingMode.TwoWay));
            calendar.SetValue(CustomCalendar.SelectedBorderWidthProperty, 0);
            calendar.SetValue(CustomCalendar.BorderColorProperty, Color.Transparent);
            calendar.SetValue(CustomCalendar.DatesBackgroundColorProperty, Color.Transparent);
            calendar.SetValue(CustomCalendar.SelectedFontAttributesProperty, FontAttributes.Bold);
            calendar.SetValue(CustomCalendar.DatesFontSizeProperty, 14d);
            calendar.SetValue(CustomCalendar.WeekdaysFontSizeProperty, 14d);
            calendar.SetValue(CustomCalendar.SelectedFontSizeProperty, 16d);
            calendar.SetValue(CustomCalendar.DatesBackgroundColorOutsideMonthProperty, Color.Transparent);
            calendar.SetBinding(CustomCalendar.SpecialDatesProperty, new Binding("SpecialDates", BindingMode.TwoWay));
            stack.Children.Add(calendar);

            stack.Children.Add(CreateFieldLabel("RestOfFieldsVisible", "From", new Thickness(10, 10, 10, 0)));
            TimePickerTimeFrom = CreateTimePicker("NewAppointmentTimeFrom");
            stack.Children.Add(TimePickerTimeFrom);

            stack.Children.Add(CreateFieldLabel("RestOfFieldsVisible", "To", new Thickness(10, 10, 10, 0)));
            TimePickerTimeTo = CreateTimePicker("NewAppointmentTimeTo");
            stack.Children.Add(TimePickerTimeTo);

            var scrollView = new ScrollView { Content = stack };
            Grid.SetRow(scrollView, 1);
            grid.Children.Add(scrollView);

            var footer = new CurvedFooter();
            Grid.SetRow(footer, 2);
            footer.SetBinding(CurvedFooter.FooterButtonsProperty, new Binding("BottomButtons", BindingMode.OneWay));
            grid.Children.Add(footer);

            Content = grid;
        }

        /// <summary>
        /// Returns a left-aligned translated caption whose visibility follows the named boolean
        /// property.
        /// </summary>
        private static CustomLabel CreateFieldLabel(string visibleProperty, string textKey, Thickness margin)
        {
            var label = new CustomLabel
            {
                HorizontalOptions = LayoutOptions.Start,
                Margin = margin,
                Text = Translate(textKey)
            };
            label.SetBinding(VisualElement.IsVisibleProperty, visibleProperty);
            return label;
        }

        private static CustomEntry CreateFieldEntry(string visibleProperty, string textProperty)
        {
            var entry = new CustomEntry
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0)
            };
            entry.SetBinding(VisualElement.IsVisibleProperty, visibleProperty);
            // The two-way binding writes typed text straight back to the named property.
            entry.SetBinding(Entry.TextProperty, new Binding(textProperty, BindingMode.TwoWay));
            return entry;
        }

        private static SearchBar CreateSearchBar(string visibleProperty, string textProperty, string placeholderKey, string commandProperty)
        {
            var searchBar = new SearchBar
            {
                Placeholder = Translate(placeholderKey),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(10, 5, 10, 0)
            };
            // The activity search bar passes null for both, so it is always visible and its text
            // is not bound.
            if (visibleProperty != null)
            {
                searchBar.SetBinding(VisualElement.IsVisibleProperty, visibleProperty);
            }
            if (textProperty != null)
            {
                searchBar.SetBinding(SearchBar.TextProperty, textProperty);
            }

            // Each TextChanged event invokes the named command property, which is how typing
            // reaches the binding context.
            var textChangedBehavior = new EventToCommandBehavior();
            textChangedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "TextChanged");
            textChangedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, commandProperty);
            searchBar.Behaviors.Add(textChangedBehavior);
            searchBar.Effects.Add(new SearchBarBackgroundEffect());
            return searchBar;
        }

        /// <summary>
        /// ItemDisplayBinding chooses which property of each item is shown, for example DealerName
        /// for dealers. The two-way selection updates the selected property.
        /// </summary>
        private static CustomPicker CreatePicker(string visibleProperty, string displayProperty, string itemsProperty, string selectedProperty)
        {
            var picker = new CustomPicker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(10, 0, 10, 0),
                TextColor = Color.Black,
                ItemDisplayBinding = new Binding(displayProperty),
                Title = Translate("PleaseSelect")
            };
            picker.SetBinding(VisualElement.IsVisibleProperty, visibleProperty);
            picker.SetBinding(Picker.ItemsSourceProperty, new Binding(itemsProperty, BindingMode.OneWay));
            picker.SetBinding(Picker.SelectedItemProperty, new Binding(selectedProperty, BindingMode.TwoWay));
            return picker;
        }

        private static TimePicker CreateTimePicker(string timeProperty)
        {
            var timePicker = new TimePicker
            {
                Margin = new Thickness(10, 0, 10, 0),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = GetTimePickerTextColor()
            };
            timePicker.SetBinding(VisualElement.IsVisibleProperty, "RestOfFieldsVisible");
            timePicker.SetBinding(TimePicker.TimeProperty, new Binding(timeProperty, BindingMode.TwoWay));
            return timePicker;
        }

        /// <summary>
        /// Fixed heights per platform, for example 220 on Android; any other platform gets 0.
        /// </summary>
        private static double GetCalendarHeight()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return 200;
                case Device.Android:
                    return 220;
                case Device.UWP:
                    return 410;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// iOS uses black, Android and UWP use the labelTextColor resource, and others keep the
        /// default color.
        /// </summary>
        private static Color GetTimePickerTextColor()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return Color.Black;
                case Device.Android:
                case Device.UWP:
                    return (Color)GetResource("labelTextColor");
                default:
                    return Color.Default;
            }
        }

        private static string Translate(string key)
        {
            // Uses the translation markup extension from code, passing null as its service
            // provider.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static object GetResource(string key)
        {
            // Reads only the application-level dictionary, and callers cast the result, so each
            // key must hold a value of the expected type.
            return Application.Current.Resources[key];
        }
    }
}

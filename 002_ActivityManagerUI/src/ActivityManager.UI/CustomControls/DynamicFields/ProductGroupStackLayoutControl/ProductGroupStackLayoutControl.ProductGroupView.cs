/*
 * Builds the on-screen view for one product group: a bordered frame wrapping an expander whose
 * header shows an icon, a formatted percentage, a description and an arrow. The bindings name no
 * source, so they resolve against whatever BindingContext the returned view inherits, which must
 * expose IsExpanded, Icon, Percentage, Description and AccordionArrow. The expanded body is
 * produced on request by CreateProductGroupContentView through a DataTemplate. Colours come from
 * GetResourceColor, which checks this control's resources before the application's.
 */
using System.ComponentModel;
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.CustomControls.DynamicFields
{
    public partial class ProductGroupStackLayoutControl : StackLayout, INotifyPropertyChanged
    {
        /// <summary>
        /// Each call builds a new, independent view tree, so several product groups can each get
        /// their own copy.
        /// </summary>
        private View CreateProductGroupView()
        {
            var frame = new Frame
            {
                HasShadow = false,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                BorderColor = GetResourceColor("secondaryColor"),
                CornerRadius = 4f,
                BackgroundColor = Color.Transparent
            };

            var container = new Grid
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var mainExpander = new Expander
            {
                StyleId = "MainExpander",
                ExpandAnimationEasing = Easing.CubicOut,
                ExpandAnimationLength = 500u,
                CollapseAnimationEasing = Easing.CubicIn,
                CollapseAnimationLength = 500u
            };
            // Expansion state follows the context's IsExpanded, and taps also reach OnTapped, so
            // any tap logic there runs alongside the bound state.
            mainExpander.SetBinding(Expander.IsExpandedProperty, new Binding("IsExpanded"));
            mainExpander.Tapped += OnTapped;

            var header = new Grid
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            // Star widths share the width by ratio 12:76:12; for a 300-unit-wide header the
            // columns are 36, 228 and 36 units.
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(76, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Star) });
            header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // Row 0 takes the remaining height, while row 1 is fixed at 1 unit; every child added
            // in this method goes into row 0.
            header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var icon = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 40d,
                Margin = new Thickness(2, 6, 0, 0),
                TextColor = Color.Red
            };
            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 0);
            icon.SetBinding(FontAwesomeLabel.IconProperty, new Binding("Icon"));
            header.Children.Add(icon);

            var textStack = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(textStack, 0);
            Grid.SetColumn(textStack, 1);

            var percentage = new CustomLabel
            {
                Margin = new Thickness(0, 4, 0, 4),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = GetResourceColor("labelTextColor"),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label))
            };
            // F2 gives two decimals, so a Percentage of 12.5 shows as "12.50%".
            percentage.SetBinding(Label.TextProperty, new Binding("Percentage", BindingMode.OneWay, stringFormat: "{0:F2}%"));
            textStack.Children.Add(percentage);

            var description = new CustomLabel
            {
                StyleId = "Description",
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = GetResourceColor("labelTextColor"),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label))
            };
            description.SetBinding(Label.TextProperty, new Binding("Description"));
            textStack.Children.Add(description);

            // The stack is added to the header only after both labels are in it, and it sits in
            // the wide middle column.
            header.Children.Add(textStack);

            var arrow = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 40d,
                TextColor = Color.Green,
                Margin = new Thickness(0, 8, 6, 0)
            };
            Grid.SetRow(arrow, 0);
            Grid.SetColumn(arrow, 2);
            // The arrow glyph comes from AccordionArrow, so the context can change the arrow when
            // the group expands or collapses.
            arrow.SetBinding(FontAwesomeLabel.IconProperty, new Binding("AccordionArrow", BindingMode.TwoWay));
            header.Children.Add(arrow);

            mainExpander.Header = header;
            // The expander builds its body from this factory instead of holding a prebuilt view.
            mainExpander.ContentTemplate = new DataTemplate(CreateProductGroupContentView);

            container.Children.Add(mainExpander);
            frame.Content = container;
            return frame;
        }

        /// <summary>
        /// Lookup order matters: a key defined in this control's Resources overrides the
        /// application-wide one. The cast throws if the stored value is not a Color, and the
        /// application dictionary's indexer throws if the key is absent there too.
        /// </summary>
        private Color GetResourceColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (Color)value;
            }

            return (Color)Application.Current.Resources[key];
        }
    }
}

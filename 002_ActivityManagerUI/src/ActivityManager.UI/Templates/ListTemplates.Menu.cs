/*
 * Builds list cells in code for a resource dictionary. The first cell shows a left icon, a
 * wrapping title and a right icon, with a separator row below them. The second cell shows a dash
 * followed by a title. Each view binds by property name to the item the cell displays. Colors are
 * looked up in this dictionary first, then in the application resources.
 */
namespace ActivityManager.UI.Templates
{
    using global::System;
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    using global::ActivityManager.UI.CustomControls;
    
    public partial class ListTemplates : ResourceDictionary
    {

        /// <summary>
        /// Each call builds a new cell and view tree, so separate rows never share controls. The
        /// grid has a content row and a 3-unit separator row, with 50-unit icon columns on both
        /// sides of a star-width title column.
        /// </summary>
        internal object CreateIconRowCell()
        {
            var cell = new CustomViewCell();

            var grid = new Grid
            {
                BackgroundColor = Color.White
            };
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

            var leftIcon = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black
            };
            Grid.SetColumn(leftIcon, 0);
            // Binding paths are plain strings resolved against the item at runtime, so a renamed
            // property fails silently rather than at compile time.
            leftIcon.SetBinding(FontAwesomeLabel.IconProperty, "LeftIcon");
            leftIcon.FontSize = Device.GetNamedSize(NamedSize.Small, leftIcon);
            grid.Children.Add(leftIcon);

            var title = new CustomLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 0, 5, 0),
                LineBreakMode = LineBreakMode.WordWrap
            };
            // The icons set no row, so they default to row 0 beside the title.
            Grid.SetRow(title, 0);
            Grid.SetColumn(title, 1);
            title.SetBinding(Label.TextProperty, "Title");
            title.SetBinding(Label.FontAttributesProperty, "Attributes");
            title.FontSize = Device.GetNamedSize(NamedSize.Medium, title);
            // If no Color is stored under this key, FindColor falls back to the default Color
            // value.
            title.TextColor = this.FindColor("entryTextColor");
            grid.Children.Add(title);

            var rightIcon = new FontAwesomeLabel
            {
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(rightIcon, 2);
            rightIcon.SetBinding(FontAwesomeLabel.IconProperty, "RightIcon");
            grid.Children.Add(rightIcon);

            // A 2-unit top margin plus a height of 1 totals 3, so this line sits at the bottom of
            // the 3-unit row.
            var normalLine = new BoxView
            {
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 1,
                Margin = new Thickness(15, 2, 15, 0),
                BackgroundColor = Color.Gray
            };
            Grid.SetRow(normalLine, 1);
            Grid.SetColumnSpan(normalLine, 3);
            // Both separators fill row 1 across all three columns. The item's NormalLine and
            // ThickLine values decide which of them is visible.
            normalLine.SetBinding(VisualElement.IsVisibleProperty, "NormalLine");
            grid.Children.Add(normalLine);

            var thickLine = new BoxView
            {
                HeightRequest = 3,
                Margin = new Thickness(15, 0, 15, 0)
            };
            thickLine.SetBinding(VisualElement.IsVisibleProperty, "ThickLine");
            Grid.SetRow(thickLine, 1);
            Grid.SetColumnSpan(thickLine, 3);
            thickLine.BackgroundColor = this.FindColor("secondaryColor");
            grid.Children.Add(thickLine);

            cell.View = grid;
            return cell;
        }

        internal object CreateDashedTitleCell()
        {
            var cell = new CustomViewCell();

            var stack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var dash = new CustomLabel
            {
                Text = "- "
            };
            stack.Children.Add(dash);

            var title = new CustomLabel();
            // OneWay means the label follows changes to Title but never writes back to the item.
            title.SetBinding(Label.TextProperty, "Title", BindingMode.OneWay);
            stack.Children.Add(title);

            cell.View = stack;
            return cell;
        }

        /// <summary>
        /// Checks this dictionary before the application resources, so a color defined here
        /// overrides the app-wide one with the same key.
        /// </summary>
        private Color FindColor(string key)
        {
            if (this.TryGetValue(key, out var value) && value is Color ownColor)
            {
                return ownColor;
            }

            // Application.Current can be null, for example before an app is created, so the
            // null-conditional access skips the app lookup.
            var appResources = Application.Current?.Resources;
            if (appResources != null && appResources.TryGetValue(key, out value) && value is Color appColor)
            {
                return appColor;
            }

            return default(Color);
        }
    }
}

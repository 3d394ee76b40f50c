/*
 * Builds two list cells in code for this resource dictionary. The notification cell puts a thin
 * gray separator row above a label bound to NotificationText. The swatch cell pairs a named canvas
 * with a label bound to the whole item. The canvas color comes from FindColorResource, which looks
 * in this dictionary, then in the application's resources, and throws if neither has the key.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ActivityManager.UI.CustomControls;

namespace ActivityManager.UI.Templates
{
    public partial class ListTemplates : ResourceDictionary
    {
        private object CreateNotificationTextCell()
        {
            var grid = new Grid();
            // The first row is one unit high and holds only the separator; the star row takes the
            // rest of the height for the text.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var separator = new BoxView
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 1d,
                BackgroundColor = Color.Gray,
                Margin = new Thickness(10d, 0d, 10d, 0d)
            };
            Grid.SetRow(separator, 0);
            Grid.SetColumnSpan(separator, 3);
            grid.Children.Add(separator);

            var label = new CustomLabel();
            Grid.SetRow(label, 1);
            Grid.SetColumnSpan(label, 3);
            label.SetBinding(Label.TextProperty, "NotificationText", BindingMode.OneWay);
            label.HorizontalOptions = LayoutOptions.FillAndExpand;
            label.Margin = new Thickness(20d, 5d, 10d, 10d);
            grid.Children.Add(label);

            return new CustomViewCell { View = grid };
        }

        private object CreateColorSwatchCell()
        {
            var cell = new CustomViewCell();
            // Each cell gets its own name scope, so every cell can register "hslCanvasView"
            // without clashing with other cells.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);

            var hslCanvasView = new CustomSkiaCanvas { StyleId = "hslCanvasView" };
            ((INameScope)nameScope).RegisterName("hslCanvasView", hslCanvasView);

            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(5d)
            };

            hslCanvasView.HorizontalOptions = LayoutOptions.Center;
            hslCanvasView.HeightRequest = 10d;
            hslCanvasView.VerticalOptions = LayoutOptions.Center;
            // The color is read once, when the cell is built, so a missing labelTextColor key
            // throws here.
            hslCanvasView.CustomBackgroundColor = FindColorResource("labelTextColor");
            hslCanvasView.Margin = new Thickness(0d, 0d, 5d, 0d);
            layout.Children.Add(hslCanvasView);

            var label = new CustomLabel();
            // The "." path binds the label to the list item itself rather than to one of its
            // properties.
            label.SetBinding(Label.TextProperty, ".");
            label.VerticalOptions = LayoutOptions.Center;
            layout.Children.Add(label);

            cell.View = layout;
            return cell;
        }

        private Color FindColorResource(string key)
        {
            object value;
            // A key in this dictionary wins over the same key in the application's resources; a
            // value that is not a Color makes the cast throw.
            if (TryGetValue(key, out value))
                return (Color)value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return (Color)value;
            throw new System.Collections.Generic.KeyNotFoundException("StaticResource not found for key " + key);
        }
    }
}

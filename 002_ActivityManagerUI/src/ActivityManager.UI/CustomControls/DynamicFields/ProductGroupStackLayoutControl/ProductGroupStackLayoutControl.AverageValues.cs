/*
 * Builds, in code, the view template for a block of average values: a grid of translated captions
 * and bound value labels. CreateAverageValuesTemplate hands CreateAverageValuesView to a
 * DataTemplate as its factory, and the factory builds the nested grids with the label helpers
 * below. Caption labels get their text once from TranslateExtension. Value labels bind one-way to
 * paths on the inherited binding context. Both kinds take their text color from a resource that
 * FindStaticResource finds by walking up the parent chain and then falling back to application
 * resources.
 */
using System.ComponentModel;
using ActivityManager.Core.InternalServices.Translation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.CustomControls.DynamicFields
{
    public partial class ProductGroupStackLayoutControl : StackLayout, INotifyPropertyChanged
    {
        private DataTemplate CreateAverageValuesTemplate()
        {
            // A DataTemplate built from a factory calls it each time a view is needed, so every
            // templated item gets its own grid and labels.
            return new DataTemplate(CreateAverageValuesView);
        }

        private object CreateAverageValuesView()
        {
            var rootGrid = new Grid
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 0)
            };
            // The left column takes 12 of 100 star shares and stays empty, because contentGrid
            // goes into column 1; this indents the whole block.
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Star) });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(88, GridUnitType.Star) });

            var contentGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(contentGrid, 0);
            Grid.SetColumn(contentGrid, 1);
            // The 20/60/20 split gives the middle column three times the width of each side
            // column.
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            // Rows alternate: rows 0, 2 and 4 are fixed one-unit rows for separators, and rows 1,
            // 3 and 5 share the remaining height equally.
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            contentGrid.Children.Add(CreateSeparator(0));
            contentGrid.Children.Add(CreateCaptionLabel(1, 0, "AvgVehicles"));
            contentGrid.Children.Add(CreateCaptionLabel(1, 1, "AvePartsValue"));
            contentGrid.Children.Add(CreateCaptionLabel(1, 2, "ActualPartsPurchases"));
            contentGrid.Children.Add(CreateSeparator(2));
            contentGrid.Children.Add(CreateCaptionLabel(3, 0, "PerMonth"));

            // The middle column of row 3 holds a three-column grid, so the PerJob, PerMonth and
            // PerYear captions line up over the three part-value labels in partsValueGrid.
            var periodCaptionGrid = new Grid();
            Grid.SetRow(periodCaptionGrid, 3);
            Grid.SetColumn(periodCaptionGrid, 1);
            periodCaptionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) });
            periodCaptionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) });
            periodCaptionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) });
            periodCaptionGrid.Children.Add(CreateCaptionLabel(0, 0, "PerJob"));
            periodCaptionGrid.Children.Add(CreateCaptionLabel(0, 1, "PerMonth"));
            periodCaptionGrid.Children.Add(CreateCaptionLabel(0, 2, "PerYear"));
            contentGrid.Children.Add(periodCaptionGrid);

            contentGrid.Children.Add(CreateCaptionLabel(3, 2, "PerYear"));
            contentGrid.Children.Add(CreateSeparator(4));

            var vehiclesGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 4)
            };
            Grid.SetRow(vehiclesGrid, 5);
            Grid.SetColumn(vehiclesGrid, 0);
            vehiclesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            vehiclesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            vehiclesGrid.Children.Add(CreateValueLabel(0, 0, "AverageVehiclesPerMonthValue", "{0:N2}"));
            // The trailing % in the format is a literal character, so the bound number is shown as
            // it is and is not multiplied by 100: 12.5 appears as "12.50%", with the culture's
            // decimal separator.
            vehiclesGrid.Children.Add(CreateValueLabel(0, 1, "AverageVehiclesPerMonthPercentLabel", "{0:F2}%"));
            contentGrid.Children.Add(vehiclesGrid);

            var partsValueGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 4)
            };
            Grid.SetRow(partsValueGrid, 5);
            Grid.SetColumn(partsValueGrid, 1);
            partsValueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) });
            partsValueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) });
            partsValueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) });
            // C2 uses the current culture's currency symbol and two decimals.
            partsValueGrid.Children.Add(CreateValueLabel(0, 0, "AveragePartsValuePerJob", "{0:C2}"));
            partsValueGrid.Children.Add(CreateValueLabel(0, 1, "AveragePartsValuePerMonth", "{0:C2}"));
            partsValueGrid.Children.Add(CreateValueLabel(0, 2, "AveragePartsValuePerYear", "{0:C2}"));
            contentGrid.Children.Add(partsValueGrid);

            // This label goes straight into contentGrid at row 5, column 2, and its bottom margin
            // of 4 matches the two nested grids in the same row.
            var purchasesLabel = CreateValueLabel(5, 2, "ActualPartsPurchasesPerYear", "{0:C2}");
            purchasesLabel.Margin = new Thickness(0, 0, 0, 4);
            contentGrid.Children.Add(purchasesLabel);

            rootGrid.Children.Add(contentGrid);
            return rootGrid;
        }

        private static BoxView CreateSeparator(int row)
        {
            // The one-unit height fills its fixed row, and the right margin of 10 stops the line
            // short of the right edge.
            var separator = new BoxView
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 1d,
                BackgroundColor = Color.Gray,
                Margin = new Thickness(0, 0, 10, 0)
            };
            Grid.SetRow(separator, row);
            // A span of 3 covers every column of contentGrid; the column is left at its default of
            // 0.
            Grid.SetColumnSpan(separator, 3);
            return separator;
        }

        private CustomLabel CreateCaptionLabel(int row, int column, string textKey)
        {
            var label = CreatePositionedLabel(row, column);
            // ProvideValue is called with a null service provider and its result is cast to
            // string, so the text is fixed when the view is built and is not refreshed by this
            // code afterwards.
            label.Text = (string)new TranslateExtension { Text = textKey }.ProvideValue(null);
            label.TextColor = GetLabelTextColor();
            return label;
        }

        private CustomLabel CreateValueLabel(int row, int column, string path, string stringFormat)
        {
            var label = CreatePositionedLabel(row, column);
            // The binding has no Source, so it resolves the path against the label's
            // BindingContext, which it inherits from the templated parent.
            label.SetBinding(Label.TextProperty, new Binding(path, BindingMode.OneWay, stringFormat: stringFormat));
            label.TextColor = GetLabelTextColor();
            return label;
        }

        private static CustomLabel CreatePositionedLabel(int row, int column)
        {
            var label = new CustomLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, column);
            return label;
        }

        private Color GetLabelTextColor()
        {
            // A missing key throws inside FindStaticResource, and a value that is not a Color
            // makes this cast throw.
            return (Color)FindStaticResource("labelTextColor");
        }

        private object FindStaticResource(string key)
        {
            // The search starts at this control, not at the new label, and the nearest ancestor
            // that defines the key wins. If the control has no parent yet, only its own resources
            // and the application's are searched.
            for (Element element = this; element != null; element = element.Parent)
            {
                if (element is VisualElement visualElement
                    && visualElement.Resources != null
                    && visualElement.Resources.TryGetValue(key, out var localValue))
                {
                    return localValue;
                }
            }

            // Application-level resources are the last fallback, checked only after no element in
            // the chain has the key.
            if (Application.Current?.Resources != null
                && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue;
            }

            // A missing key raises a XamlParseException with the key in its message.
            throw new XamlParseException($"StaticResource not found for key {key}");
        }
    }
}

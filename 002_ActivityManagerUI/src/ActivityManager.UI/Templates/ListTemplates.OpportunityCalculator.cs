/*
 * Builds, in code, the list cell for one opportunity-calculator item. The cell is a two-column
 * grid with a bound icon on the left, and on the right a stack of a bound percentage, a
 * description and a details table that can be hidden. LoadDataTemplate assembles the tree from
 * small factory helpers that place each label or sub-grid at a given row and column. Captions get
 * translated text once at build time, while values are bindings with format strings resolved
 * against the cell's binding context. Every label's text color comes from GetLabelTextColor, and
 * the finished tree is returned as a CustomViewCell.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ActivityManager.Core.InternalServices.Translation;
using ActivityManager.UI.CustomControls;

namespace ActivityManager.UI.Templates
{
    public partial class ListTemplates : ResourceDictionary
    {
        private sealed partial class OpportunityCalculatorItemTemplate
        {
            /// <summary>
            /// Resource key that GetLabelTextColor looks up, first in the dictionaries of
            /// parentValues and then in the application resources.
            /// </summary>
            private const string LabelTextColorKey = "labelTextColor";

            /// <summary>
            /// Each call builds a fresh control tree, so no two cells share controls; the return
            /// type is object, but the value is always a CustomViewCell.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var rootGrid = new Grid
                {
                    Padding = new Thickness(0),
                    Margin = new Thickness(0)
                };
                // Star widths 12 and 88 split the row proportionally, so on a 300-unit-wide cell
                // the icon column gets 36 units and the content column gets 264.
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Star) });
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(88, GridUnitType.Star) });
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // The second row is one unit tall and holds only the bottom separator added near
                // the end of this method.
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var iconLabel = new FontAwesomeLabel
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = 40
                };
                Grid.SetRow(iconLabel, 0);
                Grid.SetColumn(iconLabel, 0);
                // The icon color is fixed to red instead of coming from the shared label color
                // resource.
                iconLabel.SetValue(Label.TextColorProperty, Color.Red);
                iconLabel.SetBinding(FontAwesomeLabel.IconProperty, new Binding("Icon"));
                rootGrid.Children.Add(iconLabel);

                var contentStack = new StackLayout
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(contentStack, 0);
                Grid.SetColumn(contentStack, 1);

                var percentageLabel = new CustomLabel
                {
                    Margin = new Thickness(0, 4, 0, 4),
                    BackgroundColor = Color.Transparent,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // Two decimals plus a percent sign, so a Percentage of 12.5 shows as "12.50%".
                percentageLabel.SetBinding(Label.TextProperty, new Binding("Percentage", BindingMode.TwoWay, stringFormat: "{0:F2}%"));
                percentageLabel.SetValue(Label.TextColorProperty, GetLabelTextColor());
                contentStack.Children.Add(percentageLabel);

                var descriptionLabel = new CustomLabel
                {
                    Margin = new Thickness(0),
                    BackgroundColor = Color.Transparent,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                descriptionLabel.SetValue(Label.TextColorProperty, GetLabelTextColor());
                contentStack.Children.Add(descriptionLabel);

                var detailsStack = new StackLayout();
                // The whole details block follows the item's IsVisible property; when it is false,
                // only the percentage and description remain.
                detailsStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));

                var detailsGrid = new Grid();
                // Three columns at 20/60/20; below, the rows alternate one-unit separator rows (0,
                // 2, 4) with star content rows (1, 3, 5).
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                detailsGrid.Children.Add(CreateSeparator(0));
                detailsGrid.Children.Add(CreateCaptionLabel(1, 0, "AvgVehicles"));
                detailsGrid.Children.Add(CreateCaptionLabel(1, 1, "AvePartsValue"));
                detailsGrid.Children.Add(CreateCaptionLabel(1, 2, "ActualPartsPurchases"));
                detailsGrid.Children.Add(CreateSeparator(2));
                // Row 3 holds the period captions: PerMonth in the left column, PerYear in the
                // right column, and a nested three-way split in the middle column.
                detailsGrid.Children.Add(CreateCaptionLabel(3, 0, "PerMonth"));

                var periodCaptionsGrid = CreateGrid(3, 1, 33, 33, 33);
                periodCaptionsGrid.Children.Add(CreateCaptionLabel(0, 0, "PerJob"));
                periodCaptionsGrid.Children.Add(CreateCaptionLabel(0, 1, "PerMonth"));
                periodCaptionsGrid.Children.Add(CreateCaptionLabel(0, 2, "PerYear"));
                detailsGrid.Children.Add(periodCaptionsGrid);

                detailsGrid.Children.Add(CreateCaptionLabel(3, 2, "PerYear"));
                detailsGrid.Children.Add(CreateSeparator(4));

                // Splits the narrow left column into two equal halves, one for the vehicle count
                // and one for its percentage.
                var vehiclesGrid = CreateGrid(5, 0, 50, 50);
                vehiclesGrid.Children.Add(CreateValueLabel(0, 0, "AverageVehiclesPerMonthValue", "{0:N2}"));
                vehiclesGrid.Children.Add(CreateValueLabel(0, 1, "AverageVehiclesPerMonthPercentLabel", "{0:F2}%"));
                detailsGrid.Children.Add(vehiclesGrid);

                var partsValueGrid = CreateGrid(5, 1, 33, 33, 33);
                // C2 formats as currency with two decimals in the current culture; the three
                // columns line up under the PerJob/PerMonth/PerYear captions in row 3.
                partsValueGrid.Children.Add(CreateValueLabel(0, 0, "AveragePartsValuePerJob", "{0:C2}"));
                partsValueGrid.Children.Add(CreateValueLabel(0, 1, "AveragePartsValuePerMonth", "{0:C2}"));
                partsValueGrid.Children.Add(CreateValueLabel(0, 2, "AveragePartsValuePerYear", "{0:C2}"));
                detailsGrid.Children.Add(partsValueGrid);

                detailsGrid.Children.Add(CreateValueLabel(5, 2, "ActualPartsPurchasesPerYear", "{0:C2}"));

                detailsStack.Children.Add(detailsGrid);
                contentStack.Children.Add(detailsStack);
                rootGrid.Children.Add(contentStack);
                // Goes in the root grid's one-unit row 1, under the icon and content.
                rootGrid.Children.Add(CreateSeparator(1));

                var cell = new CustomViewCell();
                cell.View = rootGrid;
                return cell;
            }

            /// <summary>
            /// The caption is a plain translated string, not a binding, so it stays the same
            /// whatever the binding context holds.
            /// </summary>
            private CustomLabel CreateCaptionLabel(int row, int column, string textKey)
            {
                var label = CreateCellLabel(row, column);
                label.Text = Translate(textKey);
                label.SetValue(Label.TextColorProperty, GetLabelTextColor());
                return label;
            }

            /// <summary>
            /// Unlike captions, the text is bound to the given property path and formatted with
            /// stringFormat.
            /// </summary>
            private CustomLabel CreateValueLabel(int row, int column, string path, string stringFormat)
            {
                var label = CreateCellLabel(row, column);
                label.SetBinding(Label.TextProperty, new Binding(path, BindingMode.TwoWay, stringFormat: stringFormat));
                label.SetValue(Label.TextColorProperty, GetLabelTextColor());
                return label;
            }

            /// <summary>
            /// Shared placement for caption and value labels: vertically centered in its cell and
            /// left-aligned.
            /// </summary>
            private static CustomLabel CreateCellLabel(int row, int column)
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

            /// <summary>
            /// A one-unit gray bar inset 10 units on each side; the span of three matches the
            /// details grid's column count.
            /// </summary>
            private static BoxView CreateSeparator(int row)
            {
                var separator = new BoxView
                {
                    IsVisible = true,
                    VerticalOptions = LayoutOptions.Start,
                    HeightRequest = 1,
                    BackgroundColor = Color.Gray,
                    Margin = new Thickness(10, 0, 10, 0)
                };
                Grid.SetRow(separator, row);
                Grid.SetColumnSpan(separator, 3);
                return separator;
            }

            /// <summary>
            /// Adds one star column per width, so CreateGrid(5, 1, 33, 33, 33) yields three equal
            /// columns in row 5, column 1; with no widths, the grid gets no explicit columns.
            /// </summary>
            private static Grid CreateGrid(int row, int column, params double[] starWidths)
            {
                var grid = new Grid();
                Grid.SetRow(grid, row);
                Grid.SetColumn(grid, column);
                foreach (var width in starWidths)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width, GridUnitType.Star) });
                }
                return grid;
            }

            /// <summary>
            /// Reuses the XAML TranslateExtension from code by setting its key and calling
            /// ProvideValue without a service provider, then casting the result to string.
            /// </summary>
            private static string Translate(string key)
            {
                var extension = new TranslateExtension { Text = key };
                return (string)extension.ProvideValue(null);
            }

            /// <summary>
            /// The first dictionary in parentValues that contains the key wins, and entries that
            /// are not ResourceDictionary are skipped. If parentValues is null or has no match, the
            /// application resources are used. The search repeats for every label built, and the
            /// cast fails if the stored value is not a Color.
            /// </summary>
            private Color GetLabelTextColor()
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(LabelTextColorKey, out var value))
                        {
                            return (Color)value;
                        }
                    }
                }
                return (Color)Application.Current.Resources[LabelTextColorKey];
            }
        }
    }
}

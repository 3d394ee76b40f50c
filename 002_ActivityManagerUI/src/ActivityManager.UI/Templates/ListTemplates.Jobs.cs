/*
 * Builds in code a list cell for one appointment. A narrow left column holds a vertical bar with a
 * coloured circle canvas on top of it. A wider right column holds a framed card with place,
 * activity and time rows, plus an optional state gauge. Every data value reaches the controls
 * through bindings on the cell's binding context. Two static helpers place an icon in column 0 or
 * a bound text label in column 1 of a given row. Colours come from a lookup that checks this
 * dictionary before the application's resources.
 */
using ActivityManager.Core.InternalServices.Translation;
using ActivityManager.Core.Models;
using ActivityManager.UI.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Templates
{
    public partial class ListTemplates : ResourceDictionary
    {
        internal CustomViewCell CreateAppointmentCell()
        {
            var cell = new CustomViewCell();
            // Each call creates its own name scope and attaches it to the new cell, so every cell
            // registers "hslCanvasView" separately and repeated cells don't collide on the name.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);

            var rootGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            // Column 0 is a fixed 30 units wide and holds both the 3-wide bar and the 30-high
            // canvas, centred over each other.
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var sideBar = new BoxView
            {
                BackgroundColor = (Color)FindStaticResource("secondaryColor"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Fill,
                WidthRequest = 3
            };
            Grid.SetColumn(sideBar, 0);
            // The bar is added before the canvas, so the canvas draws on top of it.
            rootGrid.Children.Add(sideBar);

            var hslCanvasView = new CustomSkiaCanvas
            {
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center
            };
            ((INameScope)nameScope).RegisterName("hslCanvasView", hslCanvasView);
            // The StyleId mirrors the registered name unless one was already set.
            if (hslCanvasView.StyleId == null)
            {
                hslCanvasView.StyleId = "hslCanvasView";
            }
            Grid.SetColumn(hslCanvasView, 0);
            // The circle colour follows the bound CircleColor one way and is never written back.
            hslCanvasView.SetBinding(CustomSkiaCanvas.CustomBackgroundColorProperty, "CircleColor", BindingMode.OneWay);
            rootGrid.Children.Add(hslCanvasView);

            var contentStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                BackgroundColor = (Color)FindStaticResource("primaryColor")
            };
            Grid.SetColumn(contentStack, 1);

            var frame = new Frame
            {
                BorderColor = Color.Black,
                CornerRadius = 4,
                HasShadow = true,
                Margin = new Thickness(0),
                Padding = new Thickness(4),
                BackgroundColor = Color.White
            };

            var detailGrid = new Grid
            {
                RowSpacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            // The 30-unit icon column is taken first, and the rest is split 3:2. For example, 280
            // remaining units give the text column 168 and the chart column 112.
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Rows go top to bottom: place at size 15 and opacity 0.85, activity name at size 12
            // and full opacity, time at size 12 and half opacity.
            detailGrid.Children.Add(CreateIconLabel(FontAwesomeIcon.MapMarkerAlt, 15, 0));
            detailGrid.Children.Add(CreateTextLabel("AppointmentPlace", 15, 0.85, 0));
            detailGrid.Children.Add(CreateIconLabel(FontAwesomeIcon.AddressCard, 12, 1));
            detailGrid.Children.Add(CreateTextLabel("ActivityName", 12, null, 1));
            detailGrid.Children.Add(CreateIconLabel(FontAwesomeIcon.Clock, 12, 2));
            detailGrid.Children.Add(CreateTextLabel("AppointmentTimeString", 12, 0.5, 2));

            var chartStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(chartStack, 0);
            // The chart stack spans all three rows in column 2, and ShowChart toggles its
            // visibility without removing it from the grid.
            Grid.SetRowSpan(chartStack, 3);
            Grid.SetColumn(chartStack, 2);
            chartStack.SetBinding(VisualElement.IsVisibleProperty, "ShowChart");

            var stateLabel = new CustomLabel
            {
                Text = (string)new TranslateExtension { Text = "State" }.ProvideValue(null),
                Opacity = 0.5,
                TextColor = Color.Black,
                FontSize = 12,
                Margin = new Thickness(0),
                Rotation = 270,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            chartStack.Children.Add(stateLabel);

            var chart = new CustomRadialGaugeChart
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(-14, 2, 2, 2)
            };
            chart.SetBinding(CustomRadialGaugeChart.ChartEntriesProperty, "ChartData");
            chart.SetBinding(CustomRadialGaugeChart.ChartMaxValueProperty, "ChartMaxValue");
            // Label size and margin are only set for phones and tablets, so other idioms keep the
            // chart's own defaults. Android gets 16 and 4, iOS gets 14 and 3, and any other
            // platform gets 10 and 3.
            if (Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.Tablet)
            {
                chart.ChartLabelSize = Device.RuntimePlatform == Device.Android ? 16f
                    : Device.RuntimePlatform == Device.iOS ? 14f
                    : 10f;
                chart.ChartMargin = Device.RuntimePlatform == Device.Android ? 4f : 3f;
            }
            chartStack.Children.Add(chart);

            // The chart goes into the grid last, then each container is nested into its parent,
            // from the inside out.
            detailGrid.Children.Add(chartStack);
            frame.Content = detailGrid;
            contentStack.Children.Add(frame);
            rootGrid.Children.Add(contentStack);

            cell.View = rootGrid;
            return cell;
        }

        private static FontAwesomeLabel CreateIconLabel(FontAwesomeIcon icon, double fontSize, int row)
        {
            var label = new FontAwesomeLabel
            {
                Icon = icon,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontSize = fontSize
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            return label;
        }

        /// <summary>
        /// A null opacity leaves the label's default opacity unchanged. The text comes from a
        /// one-way binding on the given path.
        /// </summary>
        private static CustomLabel CreateTextLabel(string path, double fontSize, double? opacity, int row)
        {
            var label = new CustomLabel
            {
                TextColor = Color.Black,
                FontSize = fontSize
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 1);
            label.SetBinding(Label.TextProperty, path, BindingMode.OneWay);
            if (opacity.HasValue)
            {
                label.Opacity = opacity.Value;
            }
            return label;
        }

        /// <summary>
        /// The key is looked up in this dictionary first and then in the application's resources.
        /// If the key is in neither, the error comes from the application dictionary's indexer, and
        /// callers cast the result directly to Color.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}

/*
 * Builds, in code, the view for one activity list item: a framed cell whose grid puts four bound
 * text labels in a flexible left column and layers a status area in a fixed right column. Every
 * binding is a one-way path resolved against the cell's binding context, so the item object must
 * expose those property names. Children sharing the right cell stack in the order they are added,
 * so the transparent action button, added last, sits on top and takes the taps.
 */
using ActivityManager.UI.CustomControls;
using Xamarin.Forms;

namespace ActivityManager.UI.Templates
{
    public partial class ListTemplates : ResourceDictionary
    {
        internal object LoadActivityItemTemplate()
        {
            // Both resource lookups are cast to Color, so the keys must resolve to Color values or
            // the cast throws while the template is built.
            var frame = new CustomFrame
            {
                Padding = new Thickness(8),
                Margin = new Thickness(6),
                OutlineColor = (Color)FindResource("secondaryColor"),
                BackgroundColor = (Color)FindResource("primaryColor"),
                HasShadow = true
            };

            var outerGrid = new Grid();
            // A single star row lets the content grid fill the whole frame.
            outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var contentGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0)
            };
            Grid.SetRow(contentGrid, 0);
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The right column is fixed at 130: a 110-wide button plus its 20 right margin uses
            // exactly that width, so the status area lines up across every row.
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(130) });

            var detailsStack = new StackLayout();
            Grid.SetColumn(detailsStack, 0);
            // These four paths are strings, not checked at compile time; a property the item lacks
            // leaves its label empty rather than failing.
            detailsStack.Children.Add(CreateDetailLabel("TitleLabel"));
            detailsStack.Children.Add(CreateDetailLabel("ResponsiblePartyLabel"));
            detailsStack.Children.Add(CreateDetailLabel("ResponsibleNameLabel"));
            detailsStack.Children.Add(CreateDetailLabel("DueDateLabel"));
            contentGrid.Children.Add(detailsStack);

            // This white button has no command and serves as the visible pill behind the status
            // colour and text.
            var statusBackgroundButton = new CustomButton
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 30,
                WidthRequest = 110,
                BackgroundColor = Color.White,
                Margin = new Thickness(0, 10, 20, 10)
            };
            Grid.SetColumn(statusBackgroundButton, 1);
            contentGrid.Children.Add(statusBackgroundButton);

            var hslCanvasView = new CustomSkiaCanvas
            {
                StyleId = "hslCanvasView",
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 0, 0, 0)
            };
            Grid.SetColumn(hslCanvasView, 1);
            // The canvas draws the item's StatusColor, over the white button because it is added
            // after it.
            hslCanvasView.SetBinding(CustomSkiaCanvas.CustomBackgroundColorProperty, new Binding("StatusColor", BindingMode.OneWay));
            contentGrid.Children.Add(hslCanvasView);

            var statusLabel = new CustomLabel
            {
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                Margin = new Thickness(0, 0, 40, 0),
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(statusLabel, 1);
            statusLabel.SetBinding(Label.TextProperty, new Binding("StatusText", BindingMode.OneWay));
            contentGrid.Children.Add(statusLabel);

            // The action button is transparent and has the same size and margin as the white
            // button, so it covers that area without hiding it.
            var actionButton = new CustomButton
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 30,
                WidthRequest = 110,
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(actionButton, 1);
            actionButton.SetBinding(Button.CommandProperty, new Binding("Command", BindingMode.OneWay));
            actionButton.SetBinding(Button.CommandParameterProperty, new Binding("CommandParameter", BindingMode.OneWay));
            actionButton.Margin = new Thickness(0, 10, 20, 10);
            contentGrid.Children.Add(actionButton);

            outerGrid.Children.Add(contentGrid);
            frame.Content = outerGrid;

            var cell = new CustomViewCell
            {
                View = frame
            };
            return cell;
        }

        /// <summary>
        /// Each detail label is left-aligned and set to expand vertically, so the stack shares its
        /// height among the four rows.
        /// </summary>
        private static CustomLabel CreateDetailLabel(string path)
        {
            var label = new CustomLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start
            };
            label.SetBinding(Label.TextProperty, new Binding(path, BindingMode.OneWay));
            return label;
        }
    }
}

/*
 * Builds, entirely in code, the list cell that shows one claim as a bordered, rounded frame around
 * a four-column grid. The first two columns hold three icon and text pairs, one per row, and the
 * text is bound to the claim, chassis and repair order numbers of the cell's binding context. The
 * third column holds a sections-completed label and the fourth a canvas whose custom background
 * color is bound to CompletionColor, each spanning all three rows. The canvas is registered by
 * name in a scope attached to the cell, so it can be looked up through the cell.
 */
using ActivityManager.Core.Constants;
using ActivityManager.Core.Models;
using ActivityManager.UI.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ActivityManager.UI.Templates
{
    public partial class ListTemplates : ResourceDictionary
    {
        /// <summary>
        /// Each call builds a new, independent cell and shares no state with other calls. The
        /// binding paths are plain strings, so renaming a property on the bound item is not caught
        /// at compile time and leaves that part of the cell empty.
        /// </summary>
        private static CustomViewCell CreateClaimCell()
        {
            var cell = new CustomViewCell();

            // The star widths add up to 100, so each one is a share of the row width: for a
            // 300-unit row the icons get 15, the text 195, the sections label 60 and the canvas
            // 30. All three rows take the height of their content.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            // The claim icon sits in the top row and uses size 15, a little larger than the two
            // size-12 icons below it.
            var claimIcon = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontSize = 15
            };
            Grid.SetRow(claimIcon, 0);
            Grid.SetColumn(claimIcon, 0);
            // The glyph is set as a fixed value rather than bound, so every cell shows the same
            // icon in this position.
            claimIcon.SetValue(FontAwesomeLabel.IconProperty, FontAwesomeIcon.FileAlt);
            grid.Children.Add(claimIcon);

            var claimNumberLabel = new CustomLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.Black,
                FontSize = 12
            };
            Grid.SetRow(claimNumberLabel, 0);
            Grid.SetColumn(claimNumberLabel, 1);
            // The one-way binding only copies values from the item to the label. Later changes
            // reach the label only if the item raises property-change notifications.
            claimNumberLabel.SetBinding(Label.TextProperty, new Binding("ClaimNumber", BindingMode.OneWay));
            grid.Children.Add(claimNumberLabel);

            var chassisIcon = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontSize = 12
            };
            Grid.SetRow(chassisIcon, 1);
            Grid.SetColumn(chassisIcon, 0);
            chassisIcon.SetValue(FontAwesomeLabel.IconProperty, FontAwesomeIcon.CarSide);
            grid.Children.Add(chassisIcon);

            var chassisNumberLabel = new CustomLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.Black,
                FontSize = 12
            };
            Grid.SetRow(chassisNumberLabel, 1);
            Grid.SetColumn(chassisNumberLabel, 1);
            chassisNumberLabel.SetBinding(Label.TextProperty, new Binding("ChassisNumber", BindingMode.OneWay));
            grid.Children.Add(chassisNumberLabel);

            var repairOrderIcon = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontSize = 12
            };
            Grid.SetRow(repairOrderIcon, 2);
            Grid.SetColumn(repairOrderIcon, 0);
            repairOrderIcon.SetValue(FontAwesomeLabel.IconProperty, FontAwesomeIcon.Tools);
            grid.Children.Add(repairOrderIcon);

            var repairOrderNumberLabel = new CustomLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.Black,
                FontSize = 12
            };
            Grid.SetRow(repairOrderNumberLabel, 2);
            Grid.SetColumn(repairOrderNumberLabel, 1);
            repairOrderNumberLabel.SetBinding(Label.TextProperty, new Binding("RepairOrderNumber", BindingMode.OneWay));
            grid.Children.Add(repairOrderNumberLabel);

            // No row is set here, so the label starts at row 0, and the row span of 3 centres it
            // across the whole height of the grid.
            var sectionsCompletedLabel = new CustomLabel
            {
                TextColor = Color.Black,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(sectionsCompletedLabel, 2);
            Grid.SetRowSpan(sectionsCompletedLabel, 3);
            sectionsCompletedLabel.SetBinding(Label.TextProperty, new Binding("SectionsCompleted"));
            grid.Children.Add(sectionsCompletedLabel);

            // The canvas height is fixed at 40, so its size does not follow the rows, while its
            // color comes from the bound CompletionColor.
            var hslCanvasView = new CustomSkiaCanvas
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 40
            };
            Grid.SetColumn(hslCanvasView, 3);
            Grid.SetRowSpan(hslCanvasView, 3);
            hslCanvasView.SetBinding(CustomSkiaCanvas.CustomBackgroundColorProperty, new Binding("CompletionColor", BindingMode.OneWay));
            grid.Children.Add(hslCanvasView);

            // The scope belongs to this cell only, so the same name registered in many cells never
            // collides, and a lookup through one cell finds its own canvas.
            INameScope scope = new NameScope();
            NameScope.SetNameScope(cell, scope);
            scope.RegisterName("hslCanvasView", hslCanvasView);
            // StyleId gets the same name only when nothing has set it, so an existing value is
            // kept.
            if (hslCanvasView.StyleId == null)
            {
                hslCanvasView.StyleId = "hslCanvasView";
            }

            // The top and bottom margins of 5 leave a gap of 10 between neighbouring cells. The
            // padding of 3 keeps the grid clear of the rounded border.
            var frame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                CornerRadius = 5,
                Padding = new Thickness(3),
                HasShadow = false,
                BackgroundColor = ColorConstants.LightGray,
                BorderColor = Color.Black,
                Margin = new Thickness(0, 5, 0, 5),
                Content = grid
            };

            cell.View = frame;
            return cell;
        }
    }
}

/*
 * Builds, in code, a list cell that shows one sales record as a single row. CreateSalesRowCell
 * lays out a six-column grid, fills it with labels from CreateSalesLabel, each bound to one
 * property of the cell's binding context, and draws a thin gray line across the row.
 */
using ActivityManager.UI.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Templates
{
    public partial class ListTemplates : ResourceDictionary
    {
        private CustomViewCell CreateSalesRowCell()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Star widths share space by ratio out of a total of 90, so the description gets 40/90
            // (about 44%) and each figure column gets 10/90 (about 11%).
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            // The single row is fixed at 20 units tall.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });

            // Column indices 0 to 5 line up with the six column definitions above.
            grid.Children.Add(CreateSalesLabel("Description", 0));
            grid.Children.Add(CreateSalesLabel("Q1", 1));
            grid.Children.Add(CreateSalesLabel("Q2", 2));
            grid.Children.Add(CreateSalesLabel("Q3", 3));
            grid.Children.Add(CreateSalesLabel("Q4", 4));
            grid.Children.Add(CreateSalesLabel("SalesPreviousYear", 5));

            var separator = new BoxView
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 1,
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Gray
            };
            // With no row set, the line shares row 0 with the labels and sits at its top edge,
            // stretched across all six columns.
            Grid.SetColumnSpan(separator, 6);
            grid.Children.Add(separator);

            return new CustomViewCell { View = grid };
        }

        private CustomLabel CreateSalesLabel(string path, int column)
        {
            var label = new CustomLabel();
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            // The path is resolved against the cell's BindingContext.
            label.SetBinding(Label.TextProperty, new Binding(path));
            label.Margin = new Thickness(0);
            label.BackgroundColor = Color.Transparent;
            label.VerticalOptions = LayoutOptions.CenterAndExpand;
            label.HorizontalOptions = LayoutOptions.StartAndExpand;
            // The cast assumes the labelTextColor resource holds a Color.
            label.TextColor = (Color)FindStaticResource("labelTextColor");
            return label;
        }
    }
}

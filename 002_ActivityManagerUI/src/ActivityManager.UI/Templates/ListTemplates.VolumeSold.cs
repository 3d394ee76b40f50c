/*
 * Builds, in code, the list cell for volume-sold rows: a header grid with an icon, an expand
 * arrow, a description and five figure columns, then a collapsible panel holding a nested list,
 * then a closing separator. Colors and the nested row template are looked up by key, first in this
 * resource dictionary and then in the application's resources. Every view binds to properties of
 * the cell's binding context, so the cell shows data only once a context with those property names
 * reaches it.
 */
using ActivityManager.UI.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Templates
{
    public partial class ListTemplates : ResourceDictionary
    {
        /// <summary>
        /// The local dictionary wins over the application's resources. If neither has the key, or
        /// there is no current application, value is left at its default of null. A null then makes
        /// the Color unboxing cast in the label builder throw, while the DataTemplate cast simply
        /// yields null.
        /// </summary>
        private object FindResource(string key)
        {
            if (TryGetValue(key, out var value))
                return value;
            if (Application.Current != null)
                Application.Current.Resources.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Shared builder for the header's text columns: each label sits in row 0 of the given
        /// column, with its text bound to the given path.
        /// </summary>
        private CustomLabel CreateVolumeSoldValueLabel(int column, string path)
        {
            var label = new CustomLabel
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = (Color)FindResource("labelTextColor")
            };
            // The path is resolved against the binding context the label inherits from the cell,
            // e.g. "Q1" reads the row object's Q1 property.
            label.SetBinding(Label.TextProperty, new Binding(path));
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            return label;
        }

        private CustomViewCell CreateVolumeSoldCell()
        {
            var cell = new CustomViewCell();
            // Each cell gets its own name scope, so every repeated cell can register
            // "VolumeSoldListView" without clashing with the others or with the page.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);

            var root = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var header = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Star widths are proportional. The eight columns add up to 8+8+24+10×5 = 90 shares,
            // so the description column gets 24/90 (about 27%) of the width and each figure column
            // gets 10/90 (about 11%).
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(24, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            // A fixed 50-unit header row; the two icon labels request 40 and are centered within
            // it.
            header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

            var iconLabel = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                HeightRequest = 40,
                TextColor = Color.Red
            };
            iconLabel.SetBinding(FontAwesomeLabel.IconProperty, new Binding("Icon"));
            Grid.SetRow(iconLabel, 0);
            Grid.SetColumn(iconLabel, 0);
            header.Children.Add(iconLabel);

            var arrowLabel = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = 40,
                TextColor = Color.Green
            };
            // The arrow glyph comes from the row object, so that object decides which arrow shows
            // for the expanded or collapsed state.
            arrowLabel.SetBinding(FontAwesomeLabel.IconProperty, new Binding("AccordionArrow", BindingMode.TwoWay));
            Grid.SetRow(arrowLabel, 0);
            Grid.SetColumn(arrowLabel, 1);
            header.Children.Add(arrowLabel);

            header.Children.Add(CreateVolumeSoldValueLabel(2, "Description"));
            header.Children.Add(CreateVolumeSoldValueLabel(3, "Q1"));
            header.Children.Add(CreateVolumeSoldValueLabel(4, "Q2"));
            header.Children.Add(CreateVolumeSoldValueLabel(5, "Q3"));
            header.Children.Add(CreateVolumeSoldValueLabel(6, "Q4"));
            header.Children.Add(CreateVolumeSoldValueLabel(7, "SalesPreviousYear"));
            root.Children.Add(header);

            var detailsPanel = new StackLayout();
            // The whole details panel follows the row's IsVisible property; setting it false
            // collapses the section and leaves only the header and the separator.
            detailsPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));

            var detailsGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            // The three rows are a 1-unit top line, a star row that takes the nested list, and a
            // 1-unit bottom line.
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var topLine = new BoxView
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 1,
                BackgroundColor = Color.Gray
            };
            Grid.SetRow(topLine, 0);
            detailsGrid.Children.Add(topLine);

            var volumeSoldListView = new ListView
            {
                StyleId = "VolumeSoldListView",
                HasUnevenRows = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = Color.Transparent,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            ((INameScope)nameScope).RegisterName("VolumeSoldListView", volumeSoldListView);
            // The nested list's height is taken from the row object rather than measured, and its
            // scroll bar is hidden, so the row object must supply a height that fits its items.
            volumeSoldListView.SetBinding(ListView.ItemsSourceProperty, new Binding("VolumeSoldList", BindingMode.OneWay));
            volumeSoldListView.SetBinding(VisualElement.HeightRequestProperty, new Binding("VolumeSoldListViewHeight"));
            // The row template is looked up by key; if it is not found, ItemTemplate ends up null.
            volumeSoldListView.ItemTemplate = (DataTemplate)FindResource("VolumeSoldTemplate");
            Grid.SetRow(volumeSoldListView, 1);
            detailsGrid.Children.Add(volumeSoldListView);

            var bottomLine = new BoxView
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 1,
                BackgroundColor = Color.Gray
            };
            Grid.SetRow(bottomLine, 2);
            detailsGrid.Children.Add(bottomLine);

            detailsPanel.Children.Add(detailsGrid);
            root.Children.Add(detailsPanel);

            // This separator sits outside the details panel, so it stays visible whether the
            // section is expanded or collapsed.
            var separator = new BoxView
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 1,
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Gray
            };
            root.Children.Add(separator);

            // Whatever binding context the list later gives the cell flows down through root to
            // every bound view built above.
            cell.View = root;
            return cell;
        }
    }
}

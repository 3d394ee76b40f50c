/*
 * Builds the summary page's section table in code: an outer stack whose height follows the bound
 * SectionsViewHeight wraps a two-column grid. The wider right column holds a gray top rule, a
 * 30-unit row of column titles over a black underline, and a list that has one generated child per
 * item of the bound Sections collection. Nothing is placed in the narrower left column, so it
 * works as an indent.
 */
using Xamarin.Forms;
using MvvmCross.Forms.Views;
using ActivityManager.UI.CustomControls;

namespace ActivityManager.UI.Views
{
    public partial class SummaryView : MvxContentPage
    {
        private View CreateSectionsView()
        {
            var sectionsContainer = new StackLayout
            {
                Margin = new Thickness(0, 8, 0, 0)
            };
            // The height is taken from the binding context rather than measured from the content.
            sectionsContainer.SetBinding(VisualElement.HeightRequestProperty, "SectionsViewHeight");

            var sectionsGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            // Star widths split the available width in proportion: with 400 units, the columns get
            // 48 and 352.
            sectionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Star) });
            sectionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(88, GridUnitType.Star) });
            // The rows are a 1-unit top rule, a 30-unit header, a star row that takes the
            // remaining height for the list, and a 1-unit row that gets no child.
            sectionsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            sectionsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            sectionsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            sectionsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var topLine = new BoxView
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 1,
                BackgroundColor = Color.Gray
            };
            Grid.SetRow(topLine, 0);
            Grid.SetColumn(topLine, 1);
            sectionsGrid.Children.Add(topLine);

            var headerGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(headerGrid, 1);
            Grid.SetColumn(headerGrid, 1);
            // These six star widths add up to 100, so each one is a percentage of the header width
            // and Name gets half of it.
            foreach (var width in new[] { 10, 10, 50, 10, 10, 10 })
            {
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width, GridUnitType.Star) });
            }
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            // Only five titles are added, so the sixth column has no header text.
            headerGrid.Children.Add(CreateHeaderLabel("State", 0, LayoutOptions.CenterAndExpand));
            headerGrid.Children.Add(CreateHeaderLabel("Number", 1, LayoutOptions.StartAndExpand));
            headerGrid.Children.Add(CreateHeaderLabel("Name", 2, LayoutOptions.StartAndExpand));
            headerGrid.Children.Add(CreateHeaderLabel("Answered", 3, LayoutOptions.StartAndExpand));
            headerGrid.Children.Add(CreateHeaderLabel("Compliance", 4, LayoutOptions.StartAndExpand));

            var headerLine = new BoxView
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 2,
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Black
            };
            // The underline spans all six columns so that it runs under the whole header.
            Grid.SetColumnSpan(headerLine, 6);
            Grid.SetRow(headerLine, 1);
            headerGrid.Children.Add(headerLine);

            sectionsGrid.Children.Add(headerGrid);

            var sectionView = new StackLayout
            {
                StyleId = "SectionView",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            // BindableLayout adds one child to this stack for each item in Sections.
            sectionView.SetBinding(BindableLayout.ItemsSourceProperty, "Sections", BindingMode.TwoWay);
            Grid.SetRow(sectionView, 2);
            Grid.SetColumn(sectionView, 1);
            // The factory runs once per item, so every section row gets its own view instance.
            BindableLayout.SetItemTemplate(sectionView, new DataTemplate(() => CreateSectionItemView()));
            sectionsGrid.Children.Add(sectionView);

            sectionsContainer.Children.Add(sectionsGrid);
            return sectionsContainer;
        }
    }
}

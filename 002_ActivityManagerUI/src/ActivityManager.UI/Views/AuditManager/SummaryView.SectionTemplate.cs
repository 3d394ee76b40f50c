/*
 * Builds in code the item template for the summary page's sections. Each item becomes an animated
 * Expander whose header row shows a status icon, number, name, questions complete, percent
 * complete and a toggle arrow, all bound to the item's properties. The question rows come from a
 * resource template. CreateSectionTemplate hands CreateSectionExpander to a DataTemplate as a
 * factory, CreateHeaderLabel builds the four text cells, and FindResource resolves colours and
 * templates from page resources first, then application resources. Taps on a section go to
 * SectionOnTapped.
 */
using ActivityManager.Core.Models;
using ActivityManager.UI.CustomControls;
using MvvmCross.Forms.Views;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    public partial class SummaryView : MvxContentPage
    {
        private DataTemplate CreateSectionTemplate()
        {
            // The DataTemplate(Func<object>) constructor calls the factory for each item, so every
            // section gets its own controls, bindings and tap handler.
            return new DataTemplate(CreateSectionExpander);
        }

        private object CreateSectionExpander()
        {
            var expander = new Expander
            {
                ExpandAnimationEasing = Easing.CubicOut,
                ExpandAnimationLength = 500u,
                CollapseAnimationEasing = Easing.CubicIn,
                CollapseAnimationLength = 500u,
                StyleId = "SectionExpander"
            };

            // Each expander gets its own name scope, so "SectionExpander" and "SectionName" are
            // registered once per item instead of clashing across items in one shared scope.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(expander, nameScope);
            nameScope.RegisterName("SectionExpander", expander);

            expander.SetBinding(Expander.IsExpandedProperty, "IsExpanded");
            expander.Tapped += SectionOnTapped;
            // The cast throws if the resource under this key is not a DataTemplate, and
            // FindResource throws if the key is missing.
            expander.ContentTemplate = (DataTemplate)FindResource("SummaryQuestionContentTemplate");

            var header = new Grid
            {
                ColumnSpacing = 0d,
                RowSpacing = 0d,
                Margin = new Thickness(0d),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The star weights 10, 10, 50, 10, 10, 10 sum to 100, so each weight is a percentage
            // of the header width. On a 400-unit header the name column gets 200 and every other
            // column gets 40.
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            // Row 0 holds the 30-unit-high content and row 1 holds the 1-unit separator line.
            header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var statusIcon = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0d, 0d, 0d, 0d)
            };
            Grid.SetRow(statusIcon, 0);
            Grid.SetColumn(statusIcon, 0);
            statusIcon.FontSize = Device.GetNamedSize(NamedSize.Medium, statusIcon);
            statusIcon.SetBinding(Label.TextColorProperty, "IconColor");
            statusIcon.SetBinding(FontAwesomeLabel.IconProperty, "Icon");
            header.Children.Add(statusIcon);

            header.Children.Add(CreateHeaderLabel(1, "Number"));

            var sectionName = CreateHeaderLabel(2, "Name");
            sectionName.StyleId = "SectionName";
            nameScope.RegisterName("SectionName", sectionName);
            header.Children.Add(sectionName);

            header.Children.Add(CreateHeaderLabel(3, "QuestionsComplete"));
            header.Children.Add(CreateHeaderLabel(4, "PercentComplete"));

            var arrow = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = Color.Green,
                Margin = new Thickness(0d, 0d, 0d, 0d)
            };
            Grid.SetRow(arrow, 0);
            Grid.SetColumn(arrow, 5);
            // The arrow spans both rows, and the separator spans only columns 0 to 4, so the line
            // stops short of the arrow's column.
            Grid.SetRowSpan(arrow, 2);
            arrow.FontSize = Device.GetNamedSize(NamedSize.Medium, arrow);
            // TwoWay mode lets the Icon value set on the label be written back to the item's
            // SectionAccordionArrow property.
            arrow.SetBinding(FontAwesomeLabel.IconProperty, new Binding("SectionAccordionArrow", BindingMode.TwoWay));
            arrow.SetBinding(VisualElement.IsVisibleProperty, "IsSectionAccordionArrowVisible");
            header.Children.Add(arrow);

            var separator = new BoxView
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 1d,
                Margin = new Thickness(0d, 0d, 0d, 0d),
                BackgroundColor = Color.Gray
            };
            Grid.SetColumnSpan(separator, 5);
            Grid.SetRow(separator, 1);
            header.Children.Add(separator);

            expander.Header = header;
            return expander;
        }

        /// <summary>
        /// Places a bold label in row 0 of the given column, with its text bound to path on the
        /// item. The font size is 10 on phones and 12 on tablets and desktops.
        /// </summary>
        private CustomLabel CreateHeaderLabel(int column, string path)
        {
            var label = new CustomLabel
            {
                Margin = new Thickness(0d, 0d, 0d, 0d),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = (Color)FindResource("labelTextColor"),
                FontAttributes = FontAttributes.Bold,
                FontSize = new OnIdiom<double> { Phone = 10d, Tablet = 12d, Desktop = 12d }
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// Looks up the page's own dictionary before the application's, so a page-level key
        /// overrides an application-level one with the same name.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // Reached only when neither dictionary has the key, which aborts building the section
            // in which it was requested.
            throw new XamlParseException($"StaticResource not found for key {key}");
        }
    }
}

/*
 * Builds, in code, the view for one compliance row in a list. The view is a two-row grid. Its top
 * row holds two bound icons and three bound text labels, and its bottom row is a thin gray
 * separator line. Each control binds by property name to whatever binding context the grid is
 * given. Label text colours are resolved once, when the row is built, through GetColorResource.
 */
using System.Collections.Generic;
using ActivityManager.UI.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Templates
{
    public partial class ListTemplates : ResourceDictionary
    {
        /// <summary>
        /// Returns the finished Grid typed as object. A fresh, independent set of controls is built
        /// on every call.
        /// </summary>
        internal object LoadComplianceRowTemplate()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The star weights add up to 100, so the columns take 10%, 10%, 50%, 10%, 10% and 10%
            // of the row width. For example, on a 400-unit-wide row the short-name column gets 200
            // and each other column gets 40.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            // The top row is fixed at 30 units for content, and the second row is 1 unit tall to
            // hold the separator.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var passedIcon = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(FontAwesomeLabel)),
                Margin = new Thickness(0, 0, 0, 0)
            };
            // The string paths are resolved against the row's binding context at runtime. A
            // misspelled or missing property leaves that value unset instead of raising an error.
            passedIcon.SetBinding(Label.TextColorProperty, "PassedIconColor");
            passedIcon.SetBinding(FontAwesomeLabel.IconProperty, "PassedIcon");
            // Children.Add(view, column, row) places the icon in column 0 of the top row.
            grid.Children.Add(passedIcon, 0, 0);

            var numberLabel = new CustomLabel
            {
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = GetColorResource("labelTextColor")
            };
            numberLabel.SetBinding(Label.TextProperty, "Number");
            grid.Children.Add(numberLabel, 1, 0);

            var shortNameLabel = new CustomLabel
            {
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = GetColorResource("labelTextColor")
            };
            shortNameLabel.SetBinding(Label.TextProperty, "ShortName");
            grid.Children.Add(shortNameLabel, 2, 0);

            var answeredIcon = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(FontAwesomeLabel)),
                Margin = new Thickness(0, 0, 0, 0)
            };
            answeredIcon.SetBinding(Label.TextColorProperty, "AnsweredIconColor");
            answeredIcon.SetBinding(FontAwesomeLabel.IconProperty, "AnsweredIcon");
            grid.Children.Add(answeredIcon, 3, 0);

            var complianceLabel = new CustomLabel
            {
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = GetColorResource("labelTextColor")
            };
            complianceLabel.SetBinding(Label.TextProperty, "CompliancePercentage");
            grid.Children.Add(complianceLabel, 4, 0);

            var separator = new BoxView
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 1,
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Gray
            };
            // The separator has no column set, so it starts at column 0 and spans the first five
            // columns of row 1.
            Grid.SetColumnSpan(separator, 5);
            Grid.SetRow(separator, 1);
            grid.Children.Add(separator);

            return grid;
        }

        /// <summary>
        /// Looks for the key in this dictionary first and then in the application-level resources,
        /// so a local entry overrides an application-wide one. When Application.Current is null,
        /// only the local dictionary is searched. A value found under the key that is not a Color
        /// makes the cast throw.
        /// </summary>
        private Color GetColorResource(string key)
        {
            if (TryGetValue(key, out var value)
                || (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)))
            {
                return (Color)value;
            }

            // Reached only when neither dictionary has the key.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}

/*
 * Builds, in code rather than XAML, the list cell that shows one product in a price enquiry list.
 * A CustomViewCell holds a shadowed CustomFrame, which holds a one-row grid with a vertical stack
 * of six labels. Each label is bound one-way to a text property of the item. The frame's border
 * and background colours come from GetResourceColor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ActivityManager.UI.CustomControls;
using ActivityManager.Core.InternalServices.Translation;
using ActivityManager.Core.ViewModels;
using ActivityManager.Core.Constants;
using ActivityManager.Core.Models;
using ActivityManager.Core.Behaviors;
using ActivityManager.UI.CustomControls.DynamicFields;
using ActivityManager.UI.Views;

namespace ActivityManager.UI.Templates
{
    public partial class ListTemplates : ResourceDictionary
    {
        /// <summary>
        /// Each call builds a new, separate control tree, so no controls are shared between the
        /// cells it returns.
        /// </summary>
        private object LoadProductListItemTemplate()
        {
            CustomFrame frame = new CustomFrame()
            {
                Padding = new Thickness(8),
                Margin = new Thickness(6)
            };

            CustomViewCell innerListViewItem = new CustomViewCell();

            Grid grid = new Grid();
            // A single star-height row lets the stack take all of the grid's height.
            RowDefinition rowDefinition = new RowDefinition { Height = GridLength.Star };

            grid.RowDefinitions.Add(rowDefinition);

            CustomLabel brandLabel = new CustomLabel();
            // The binding paths resolve against each cell's binding context, and OneWay means the
            // labels never write back to the item.
            brandLabel.SetBinding(Label.TextProperty, new Binding("BrandLabel", BindingMode.OneWay));
            brandLabel.HorizontalOptions = LayoutOptions.FillAndExpand;

            CustomLabel productDescriptionLabel = new CustomLabel();
            productDescriptionLabel.SetBinding(Label.TextProperty, new Binding("ProductDescriptionLabel", BindingMode.OneWay));
            productDescriptionLabel.HorizontalOptions = LayoutOptions.FillAndExpand;

            CustomLabel partNumberLabel = new CustomLabel();
            partNumberLabel.SetBinding(Label.TextProperty, new Binding("PartNumberLabel", BindingMode.OneWay));
            partNumberLabel.HorizontalOptions = LayoutOptions.FillAndExpand;

            CustomLabel competitorOfferLabel = new CustomLabel();
            competitorOfferLabel.SetBinding(Label.TextProperty, new Binding("CompetitorOfferLabel", BindingMode.OneWay));
            competitorOfferLabel.HorizontalOptions = LayoutOptions.FillAndExpand;

            CustomLabel quantityLabel = new CustomLabel();
            quantityLabel.SetBinding(Label.TextProperty, new Binding("QuantityLabel", BindingMode.OneWay));
            quantityLabel.HorizontalOptions = LayoutOptions.FillAndExpand;

            CustomLabel messageLabel = new CustomLabel();
            messageLabel.SetBinding(Label.TextProperty, new Binding("MessageLabel", BindingMode.OneWay));
            messageLabel.HorizontalOptions = LayoutOptions.FillAndExpand;

            StackLayout outerLayout = new StackLayout();
            // Row 0 is the only row defined above.
            outerLayout.SetValue(Grid.RowProperty, 0);

            // The order of these Add calls sets the top-to-bottom order of the labels.
            outerLayout.Children.Add(brandLabel);
            outerLayout.Children.Add(productDescriptionLabel);
            outerLayout.Children.Add(partNumberLabel);
            outerLayout.Children.Add(competitorOfferLabel);
            outerLayout.Children.Add(quantityLabel);
            outerLayout.Children.Add(messageLabel);

            grid.Children.Add(outerLayout);

            frame.BorderColor = GetResourceColor("secondaryColor");

            frame.BackgroundColor = GetResourceColor("primaryColor");
            frame.HasShadow = true;

            frame.Content = grid;

            innerListViewItem.View = frame;

            return innerListViewItem;
        }

        /// <summary>
        /// Looks in this dictionary first, then in the application's resources. A value that is not
        /// a Color makes the cast throw.
        /// </summary>
        private Color GetResourceColor(string key)
        {
            if (TryGetValue(key, out object value))
                return (Color)value;

            // A key missing from both dictionaries makes this indexer throw.
            return (Color)Application.Current.Resources[key];
        }
    }
}

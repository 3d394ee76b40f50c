/*
 * Builds, entirely in code, the card shown for one claim: a bordered frame whose single grid holds
 * an expander, with a three-line header (status icon, then claim, chassis and repair-order numbers
 * each behind a fixed glyph, then an arrow) and a body built by LoadClaimDetailsTemplate. Every
 * changing value is a binding path resolved against the card's binding context, so one template
 * serves every claim item. Taps on the expander are routed to OnTapped.
 */
using Xamarin.Forms;
using ActivityManager.Core.Models;
using MvvmCross.Forms.Views;
using Xamarin.CommunityToolkit.UI.Views;
using ActivityManager.UI.CustomControls;

namespace ActivityManager.UI.Views
{
    public partial class SummaryView : MvxContentPage
    {
        /// <summary>
        /// Each call creates a fresh control tree with its own handler subscription, so no controls
        /// are shared between claim cards.
        /// </summary>
        private object LoadClaimTemplate()
        {
            var claimFrame = new Frame
            {
                HasShadow = false,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(8),
                Margin = new Thickness(0),
                CornerRadius = 4,
                BackgroundColor = Color.Transparent
            };
            // The border colour is looked up by resource key instead of a fixed value, and is
            // reapplied if that resource entry is replaced while the page is shown.
            claimFrame.SetDynamicResource(Frame.BorderColorProperty, "secondaryColor");

            var frameGrid = new Grid
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var claimExpander = new Expander
            {
                StyleId = "ClaimExpander",
                ExpandAnimationEasing = Easing.CubicOut,
                ExpandAnimationLength = 500,
                CollapseAnimationEasing = Easing.CubicIn,
                CollapseAnimationLength = 500
            };
            // Expansion state is read from the item's IsExpanded property, so the open or closed
            // state lives with the data rather than only in the control.
            claimExpander.SetBinding(Expander.IsExpandedProperty, "IsExpanded");
            // The handler is attached once per created expander; every card built by this method
            // subscribes OnTapped separately.
            claimExpander.Tapped += OnTapped;

            var headerGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Star widths share the row in the ratio 5:5:80:10; on a 300-unit-wide header with
            // zero column spacing this gives 15, 15, 240 and 30 units.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            // The wide third column holds the three text values, so long numbers get most of the
            // space.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            // Three auto-height rows, one per header line, each sized to its tallest child.
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var statusIcon = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Grid.SetRow(statusIcon, 0);
            Grid.SetColumn(statusIcon, 0);
            // Spanning all three rows centres the status icon vertically against the whole header,
            // not just the first line.
            Grid.SetRowSpan(statusIcon, 3);
            // The medium named size is resolved for this label type on the current platform,
            // rather than using a fixed number like the other header labels.
            statusIcon.FontSize = Device.GetNamedSize(NamedSize.Medium, statusIcon);
            statusIcon.SetBinding(Label.TextColorProperty, "IconColor");
            statusIcon.SetBinding(FontAwesomeLabel.IconProperty, "Icon");
            headerGrid.Children.Add(statusIcon);

            var claimNumberIcon = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontSize = 15
            };
            Grid.SetRow(claimNumberIcon, 0);
            Grid.SetColumn(claimNumberIcon, 1);
            // The glyph is set once, not bound, so the same hashtag appears on every card; only
            // the text beside it varies.
            claimNumberIcon.SetValue(FontAwesomeLabel.IconProperty, FontAwesomeIcon.Hashtag);
            headerGrid.Children.Add(claimNumberIcon);

            var claimNumber = new CustomLabel
            {
                StyleId = "ClaimNumber",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.Black,
                FontSize = 12
            };
            Grid.SetRow(claimNumber, 0);
            Grid.SetColumn(claimNumber, 2);
            // One-way binding because the label only displays the claim number and never writes
            // back.
            claimNumber.SetBinding(Label.TextProperty, "ClaimNumber", BindingMode.OneWay);
            headerGrid.Children.Add(claimNumber);

            var chassisIcon = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontSize = 12
            };
            Grid.SetRow(chassisIcon, 1);
            Grid.SetColumn(chassisIcon, 1);
            chassisIcon.SetValue(FontAwesomeLabel.IconProperty, FontAwesomeIcon.CarSide);
            headerGrid.Children.Add(chassisIcon);

            var chassisNumber = new CustomLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.Black,
                FontSize = 12
            };
            Grid.SetRow(chassisNumber, 1);
            Grid.SetColumn(chassisNumber, 2);
            // Row 1, column 2 places the chassis value beside the car glyph set in the same row,
            // column 1.
            chassisNumber.SetBinding(Label.TextProperty, "ChassisNumber", BindingMode.OneWay);
            headerGrid.Children.Add(chassisNumber);

            var repairOrderIcon = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontSize = 12
            };
            Grid.SetRow(repairOrderIcon, 2);
            Grid.SetColumn(repairOrderIcon, 1);
            repairOrderIcon.SetValue(FontAwesomeLabel.IconProperty, FontAwesomeIcon.Tools);
            headerGrid.Children.Add(repairOrderIcon);

            var repairOrderNumber = new CustomLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.Black,
                FontSize = 12
            };
            Grid.SetRow(repairOrderNumber, 2);
            Grid.SetColumn(repairOrderNumber, 2);
            // Row 2 holds the repair-order value next to the tools glyph, completing the three
            // header lines.
            repairOrderNumber.SetBinding(Label.TextProperty, "RepairOrderNumber", BindingMode.OneWay);
            headerGrid.Children.Add(repairOrderNumber);

            var accordionArrow = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = Color.Green,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Grid.SetRow(accordionArrow, 0);
            Grid.SetColumn(accordionArrow, 3);
            Grid.SetRowSpan(accordionArrow, 3);
            accordionArrow.FontSize = Device.GetNamedSize(NamedSize.Medium, accordionArrow);
            // The arrow glyph comes from the item's ClaimAccordionArrow, so whatever the item
            // exposes there decides which arrow is drawn in the right-hand column.
            accordionArrow.SetBinding(FontAwesomeLabel.IconProperty, "ClaimAccordionArrow", BindingMode.TwoWay);
            headerGrid.Children.Add(accordionArrow);

            claimExpander.Header = headerGrid;
            // The details are not built here; the DataTemplate holds the factory, and
            // LoadClaimDetailsTemplate runs when the expander creates its content.
            claimExpander.ContentTemplate = new DataTemplate(LoadClaimDetailsTemplate);

            frameGrid.Children.Add(claimExpander);
            // Nesting is frame, then grid, then expander, and the frame is returned as the root of
            // the card.
            claimFrame.Content = frameGrid;
            return claimFrame;
        }
    }
}

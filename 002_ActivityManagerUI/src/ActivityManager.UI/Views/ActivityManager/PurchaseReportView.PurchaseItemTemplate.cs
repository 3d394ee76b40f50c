/*
 * Builds in code the visual tree for one purchase item in the report: a bordered frame wrapping a
 * grid that holds an expander. The expander's header row shows an icon, a description, four
 * quarter values, the previous year's sales and an arrow, and its body comes from
 * LoadPurchaseDetailTemplate. All item data arrives through bindings, so the binding context must
 * expose those property paths. Taps on the expander go to OnTapped.
 */
using ActivityManager.UI.CustomControls;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System.ComponentModel;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    public partial class PurchaseReportView : MvxContentPage
    {
        /// <summary>
        /// Returns a new frame on each call, so every item gets its own controls, handlers and name
        /// scope rather than sharing instances.
        /// </summary>
        private object LoadPurchaseItemTemplate()
        {
            var frame = new Frame
            {
                HasShadow = false,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(4),
                CornerRadius = 4,
                BackgroundColor = Color.Transparent
            };
            // A dynamic resource keeps the border tied to "secondaryColor", and the border follows
            // if that resource changes at runtime.
            frame.SetDynamicResource(Frame.BorderColorProperty, "secondaryColor");

            // The scope is attached to this item's frame, so names registered below resolve within
            // the item and the same names can repeat across items without colliding.
            var nameScope = new NameScope();
            NameScope.SetNameScope(frame, nameScope);

            var container = new Grid
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var expander = new Expander
            {
                StyleId = "MainExpander",
                ExpandAnimationEasing = Easing.CubicOut,
                ExpandAnimationLength = 500u,
                CollapseAnimationEasing = Easing.CubicIn,
                CollapseAnimationLength = 500u
            };
            nameScope.RegisterName("MainExpander", expander);
            // The expanded state is read from the item's IsExpanded property instead of living
            // only in the control.
            expander.SetBinding(Expander.IsExpandedProperty, "IsExpanded");
            expander.Tapped += OnTapped;

            var header = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The star weights total 96 (12 + 22 + 5 × 10 + 12). For example, the description
            // column gets 22/96 of the width, about 23%, and each of the five value columns gets
            // 10/96, about 10.4%.
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(22, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Star) });
            // A single fixed row 50 units high holds every header element.
            header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

            var icon = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 40,
                Margin = new Thickness(0),
                TextColor = Color.Red
            };
            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 0);
            icon.SetBinding(FontAwesomeLabel.IconProperty, "Icon");
            header.Children.Add(icon);

            // Shared factory for the header's text cells. Each label goes in row 0, binds its text
            // to the given path, takes its colour from "labelTextColor", and uses font size 10 on
            // phones and 12 on tablets and desktops.
            CustomLabel CreateValueLabel(int column, string path)
            {
                var label = new CustomLabel
                {
                    Margin = new Thickness(0),
                    BackgroundColor = Color.Transparent,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = new OnIdiom<double> { Phone = 10, Tablet = 12, Desktop = 12 }
                };
                Grid.SetRow(label, 0);
                Grid.SetColumn(label, column);
                label.SetBinding(Label.TextProperty, path);
                label.SetDynamicResource(Label.TextColorProperty, "labelTextColor");
                return label;
            }

            // The description is the only value label given a StyleId and registered in the name
            // scope.
            var description = CreateValueLabel(1, "Description");
            description.StyleId = "Description";
            nameScope.RegisterName("Description", description);
            header.Children.Add(description);
            // Columns 2 to 6 take Q1, Q2, Q3, Q4 and SalesPreviousYear, in that order.
            header.Children.Add(CreateValueLabel(2, "Q1"));
            header.Children.Add(CreateValueLabel(3, "Q2"));
            header.Children.Add(CreateValueLabel(4, "Q3"));
            header.Children.Add(CreateValueLabel(5, "Q4"));
            header.Children.Add(CreateValueLabel(6, "SalesPreviousYear"));

            var arrow = new FontAwesomeLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 40,
                TextColor = Color.Green,
                Margin = new Thickness(0, 0, 6, 0)
            };
            Grid.SetRow(arrow, 0);
            Grid.SetColumn(arrow, 7);
            // The arrow's glyph is bound two-way to AccordionArrow.
            arrow.SetBinding(FontAwesomeLabel.IconProperty, "AccordionArrow", BindingMode.TwoWay);
            header.Children.Add(arrow);

            expander.Header = header;
            // The expanded body is not built here. It comes from a DataTemplate that wraps
            // LoadPurchaseDetailTemplate.
            expander.ContentTemplate = new DataTemplate(LoadPurchaseDetailTemplate);

            container.Children.Add(expander);
            frame.Content = container;
            return frame;
        }
    }
}

/*
 * Builds the volume-sold part of the purchase report page in code, returning a stack layout whose
 * visibility and height are bound to its inherited binding context. Inside, a two-column grid
 * holds a one-unit gray line above a bindable stack layout that renders VolumeSoldList entries
 * through CreateVolumeSoldItem.
 */
using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    public partial class PurchaseReportView : MvxContentPage
    {
        private object CreateVolumeSoldSection()
        {
            var section = new StackLayout();
            section.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
            // Height comes from the bound value rather than from measuring the item rows.
            section.SetBinding(VisualElement.HeightRequestProperty, "VolumeSoldListViewHeight");

            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            // Star weights 12 and 88 give the columns 12% and 88% of the width; the left column
            // stays empty, so separator and list appear indented.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(88, GridUnitType.Star) });
            // The middle star row takes whatever height remains after the two one-unit rows; the
            // bottom row stays empty.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var separator = new BoxView
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 1,
                BackgroundColor = Color.Gray
            };
            Grid.SetRow(separator, 0);
            Grid.SetColumn(separator, 1);
            grid.Children.Add(separator);

            var volumeSoldListView = new StackLayout
            {
                StyleId = "VolumeSoldListView",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            volumeSoldListView.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("VolumeSoldList", BindingMode.TwoWay));
            Grid.SetRow(volumeSoldListView, 1);
            Grid.SetColumn(volumeSoldListView, 1);
            // BindableLayout calls CreateVolumeSoldItem to build one child view for each item in
            // the bound list.
            BindableLayout.SetItemTemplate(volumeSoldListView, new DataTemplate(CreateVolumeSoldItem));
            grid.Children.Add(volumeSoldListView);

            section.Children.Add(grid);
            return section;
        }
    }
}

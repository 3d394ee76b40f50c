/*
 * Builds a bold, transparent header label placed in row 0 of the given grid column, with its text
 * bound to a property path.
 */
using ActivityManager.UI.CustomControls;
using MvvmCross.Forms.Views;
using Xamarin.Forms;

namespace ActivityManager.UI.Views
{
    public partial class SummaryView : MvxContentPage
    {
        private static CustomLabel CreateHeaderLabel(int column, string path, Color textColor)
        {
            // Font size follows the device idiom: 10 on phones, 12 on tablets and desktops.
            var label = new CustomLabel
            {
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = textColor,
                FontAttributes = FontAttributes.Bold,
                FontSize = new OnIdiom<double> { Phone = 10d, Tablet = 12d, Desktop = 12d }
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            // The path resolves against the label's BindingContext, inherited from its parent once
            // added.
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}

/*
 * A label with an extra HorizontalAlignment value of type TextAlignment, backed by a bindable
 * property so bindings and styles can set it.
 */
using Xamarin.Forms;
namespace ActivityManager.UI.CustomControls
{
    public class CustomLabel:Label
    {
        /// <summary>
        /// CustomLabel is the owner, and the default is TextAlignment.Start, the enum's zero value.
        /// </summary>
        public static readonly BindableProperty HorizontalAlignmentProperty = BindableProperty.Create(
            nameof(HorizontalAlignment),
            typeof(TextAlignment),
            typeof(CustomLabel), default(TextAlignment));

        public TextAlignment HorizontalAlignment
        {
            get => (TextAlignment)GetValue(HorizontalAlignmentProperty);
            set => SetValue(HorizontalAlignmentProperty, value);
        }

    }   
}

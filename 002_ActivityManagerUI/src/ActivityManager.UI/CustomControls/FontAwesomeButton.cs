/*
 * Adds a bindable icon, FontAIcon, to a plain Button; it defaults to FontAwesomeIcon.None, and
 * this class only stores the value.
 */
using ActivityManager.Core.Models;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>A button that shows a Font Awesome icon beside its text.</summary>
    public class FontAwesomeButton : Button
    {
        public static readonly BindableProperty FontAIconProperty =
            BindableProperty.Create(nameof(FontAIcon), typeof(FontAwesomeIcon), typeof(FontAwesomeButton), FontAwesomeIcon.None);

        public FontAwesomeIcon FontAIcon
        {
            get => (FontAwesomeIcon)GetValue(FontAIconProperty);
            set => SetValue(FontAIconProperty, value);
        }
    }
}

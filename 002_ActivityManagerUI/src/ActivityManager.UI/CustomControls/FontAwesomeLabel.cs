/*
 * Renders an icon as text in the FontAwesome font family. When given a CommandButton, the label
 * copies the button's icon, command and parameter onto the single tap recognizer it owns.
 */
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CommandBinding;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>A Font Awesome icon; bound to a command button, a tap runs the button's command.</summary>
    public class FontAwesomeLabel : Label
    {
        /// <summary>
        /// The enum's integer value becomes one character, for example 61447 becomes U+F007; the
        /// handler runs only on a change, so a label left at None keeps empty Text.
        /// </summary>
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(FontAwesomeIcon), typeof(FontAwesomeLabel), FontAwesomeIcon.None,
                propertyChanged: (bindable, oldValue, newValue) => ((FontAwesomeLabel)bindable).Text = ((char)(int)(FontAwesomeIcon)newValue).ToString());

        public static readonly BindableProperty ActionButtonProperty =
            BindableProperty.Create(nameof(ActionButton), typeof(CommandButton), typeof(FontAwesomeLabel), null,
                propertyChanged: (bindable, oldValue, newValue) => ((FontAwesomeLabel)bindable).SetButton((CommandButton)newValue));

        /// <summary>
        /// One recognizer is reused for every button, so swapping buttons only re-points its
        /// command.
        /// </summary>
        private readonly TapGestureRecognizer _tap = new TapGestureRecognizer();

        public FontAwesomeLabel()
        {
            FontFamily = "FontAwesome";
        }

        public FontAwesomeIcon Icon
        {
            get => (FontAwesomeIcon)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>Where its button stands in the action bar or footer.</summary>
        public LocationEnum Location { get; set; }

        public CommandButton ActionButton
        {
            get => (CommandButton)GetValue(ActionButtonProperty);
            set => SetValue(ActionButtonProperty, value);
        }

        /// <summary>
        /// The tap is removed first, so a new button replaces the old command instead of adding a
        /// second recognizer; a null button leaves no tap and keeps the current icon.
        /// </summary>
        private void SetButton(CommandButton button)
        {
            GestureRecognizers.Remove(_tap);
            if (button == null)
                return;
            // Setting Icon runs its own change handler, which updates Text to the new glyph.
            Icon = button.Icon;
            _tap.Command = button.Command;
            _tap.CommandParameter = button.CommandParameter;
            GestureRecognizers.Add(_tap);
        }
    }
}

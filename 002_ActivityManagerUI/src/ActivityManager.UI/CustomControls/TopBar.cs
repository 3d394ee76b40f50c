using ActivityManager.Core.Constants;
using ActivityManager.Core.Converters;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>The bar at the top of the start pages: the client's logo, or the app's when the client has none.</summary>
    public class TopBar : ContentView
    {
        public static readonly BindableProperty CustomerLogoProperty =
            BindableProperty.Create(nameof(CustomerLogo), typeof(byte[]), typeof(TopBar), null,
                propertyChanged: (bindable, oldValue, newValue) => ((TopBar)bindable).ShowLogo());

        private readonly Image _logo = new Image { Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Center };

        public TopBar()
        {
            Content = _logo;
            ShowLogo();
        }

        public byte[] CustomerLogo
        {
            get => (byte[])GetValue(CustomerLogoProperty);
            set => SetValue(CustomerLogoProperty, value);
        }

        private bool _defaultValue;

        /// <summary>Shows the app's own logo whatever the client's.</summary>
        public bool DefaultValue
        {
            get => _defaultValue;
            set { _defaultValue = value; ShowLogo(); }
        }

        private void ShowLogo() =>
            _logo.Source = (ImageSource)new ImageByteConverter().Convert(DefaultValue ? null : CustomerLogo, typeof(ImageSource), ImageConstants.QUAMEVIKLogo, null);
    }
}

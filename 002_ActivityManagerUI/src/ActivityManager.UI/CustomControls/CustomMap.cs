/*
 * Shows at most one pin: each new CompanyPosition replaces every pin on the map and centres the
 * view on the new one.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>The map of a job's company: its pin, and the region around it.</summary>
    public class CustomMap : Map
    {
        public static readonly BindableProperty CompanyPositionProperty =
            BindableProperty.Create(nameof(CompanyPosition), typeof(Pin), typeof(CustomMap), null, propertyChanged: OnCompanyPositionChanged);

        public Pin CompanyPosition
        {
            get => (Pin)GetValue(CompanyPositionProperty);
            set => SetValue(CompanyPositionProperty, value);
        }

        private static void OnCompanyPositionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var map = (CustomMap)bindable;
            // The pins are cleared even when the new value is null, so setting CompanyPosition to
            // null removes the pin and leaves the region where it was.
            map.Pins.Clear();
            if (newValue is Pin pin)
            {
                map.Pins.Add(pin);
                // Centres the view on the pin with a radius of 0.4 miles.
                map.MoveToRegion(MapSpan.FromCenterAndRadius(pin.Position, Distance.FromMiles(.4)));
            }
        }
    }
}

/*
 * Holds the data and sizing of a radial gauge. The entries and the maximum are bindable, so a page
 * can bind them to its view model, while the three sizes are fixed settings.
 */
using System.Collections.Generic;
using Microcharts;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>A radial gauge of chart entries against a maximum (a job's answers, a job's attachments).</summary>
    public class CustomRadialGaugeChart : View
    {
        public static readonly BindableProperty ChartEntriesProperty =
            BindableProperty.Create(nameof(ChartEntries), typeof(IEnumerable<ChartEntry>), typeof(CustomRadialGaugeChart), null);

        /// <summary>
        /// Defaults to 0 until a page sets it.
        /// </summary>
        public static readonly BindableProperty ChartMaxValueProperty =
            BindableProperty.Create(nameof(ChartMaxValue), typeof(double), typeof(CustomRadialGaugeChart), 0d);

        public IEnumerable<ChartEntry> ChartEntries
        {
            get => (IEnumerable<ChartEntry>)GetValue(ChartEntriesProperty);
            set => SetValue(ChartEntriesProperty, value);
        }

        public double ChartMaxValue
        {
            get => (double)GetValue(ChartMaxValueProperty);
            set => SetValue(ChartMaxValueProperty, value);
        }

        /// <summary>
        /// These three are plain CLR properties, not bindable ones: XAML can set them as constants,
        /// but no binding can target them, and changing them raises no property change.
        /// </summary>
        public float ChartLabelSize { get; set; }

        public float ChartMargin { get; set; }

        public float ChartLineSize { get; set; }
    }
}

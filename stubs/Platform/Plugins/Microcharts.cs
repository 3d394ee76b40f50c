// Stand-in for Microcharts: chart entries hold their data; nothing is drawn.
using SkiaSharp;

namespace Microcharts
{
    public class ChartEntry
    {
        public ChartEntry(float value) { Value = value; }
        public float Value { get; }
        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public SKColor Color { get; set; }
        public SKColor TextColor { get; set; }
        public SKColor ValueLabelColor { get; set; }
    }
}

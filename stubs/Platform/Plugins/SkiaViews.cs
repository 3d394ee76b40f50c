// Stand-in for SkiaSharp.Views.Forms: a canvas view holds its handlers and draws nothing.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) { Surface = surface; Info = info; }
        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;
        public bool IgnorePixelScaling { get; set; }
        public bool EnableTouchEvents { get; set; }
        /// <summary>
        /// Does nothing here, while SkiaSharp schedules a redraw that raises PaintSurface.
        /// </summary>
        public void InvalidateSurface() { }
    }
}

namespace SkiaSharp.Views.Forms
{
    public static class Extensions
    {
        public static SKColor ToSKColor(this Xamarin.Forms.Color color) =>
            new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}

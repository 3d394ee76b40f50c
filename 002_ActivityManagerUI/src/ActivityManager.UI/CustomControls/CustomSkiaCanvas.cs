/*
 * Ties a colour to a SkiaSharp canvas so that a change of colour makes the canvas paint again.
 */
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>A coloured circle (a job's state in the tasks list).</summary>
    public class CustomSkiaCanvas : SKCanvasView
    {
        /// <summary>
        /// Each change calls InvalidateSurface, so the canvas raises PaintSurface again and is
        /// repainted in the new colour; the default is transparent.
        /// </summary>
        public static readonly BindableProperty CustomBackgroundColorProperty =
            BindableProperty.Create(nameof(CustomBackgroundColor), typeof(Color), typeof(CustomSkiaCanvas), Color.Transparent,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomSkiaCanvas)bindable).InvalidateSurface());

        public Color CustomBackgroundColor
        {
            get => (Color)GetValue(CustomBackgroundColorProperty);
            set => SetValue(CustomBackgroundColorProperty, value);
        }
    }
}

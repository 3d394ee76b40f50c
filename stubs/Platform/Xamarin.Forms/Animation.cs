// Stand-in for Xamarin.Forms' animations: the end value is set at once.
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Easing
    {
        public static readonly Easing Linear = new Easing();
        public static readonly Easing SpringIn = new Easing();
        public static readonly Easing SpringOut = new Easing();
        public static readonly Easing CubicIn = new Easing();
        public static readonly Easing CubicOut = new Easing();
        public static readonly Easing SinIn = new Easing();
        public static readonly Easing SinOut = new Easing();
    }

    public static class ViewExtensions
    {
        /// <summary>
        /// Length and easing are ignored and the task is already done with true, while
        /// Xamarin.Forms gives true only for a canceled animation.
        /// </summary>
        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) { view.Scale = scale; return Task.FromResult(true); }
        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) { view.Rotation = rotation; return Task.FromResult(true); }
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) { view.Opacity = opacity; return Task.FromResult(true); }
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null) { view.TranslationX = x; view.TranslationY = y; return Task.FromResult(true); }
    }
}

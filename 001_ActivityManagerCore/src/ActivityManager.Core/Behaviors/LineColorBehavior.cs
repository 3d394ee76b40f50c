/*
 * Declares two attached properties that a style can set on an entry: a flag that defaults to false
 * and an underline colour that defaults to Color.Default. The static getters and setters only read
 * and write these values on the given object.
 */
using Xamarin.Forms;

namespace ActivityManager.Core.Behaviors
{
    /// <summary>The underline colour of an entry, as attached properties its style sets.</summary>
    public static class LineColorBehavior
    {
        public static readonly BindableProperty ApplyLineColorProperty =
            BindableProperty.CreateAttached("ApplyLineColor", typeof(bool), typeof(LineColorBehavior), false);

        public static readonly BindableProperty LineColorProperty =
            BindableProperty.CreateAttached("LineColor", typeof(Color), typeof(LineColorBehavior), Color.Default);

        public static bool GetApplyLineColor(BindableObject view) => (bool)view.GetValue(ApplyLineColorProperty);

        public static void SetApplyLineColor(BindableObject view, bool value) => view.SetValue(ApplyLineColorProperty, value);

        public static Color GetLineColor(BindableObject view) => (Color)view.GetValue(LineColorProperty);

        public static void SetLineColor(BindableObject view, Color value) => view.SetValue(LineColorProperty, value);
    }
}

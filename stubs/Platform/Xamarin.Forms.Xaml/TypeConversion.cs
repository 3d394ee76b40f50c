// Stand-in for the XAML type converters: the text of an attribute as a value of the property's type.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms.Xaml
{
    public static class TypeConversion
    {
        public static object FromString(string text, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying == typeof(string) || underlying == typeof(object))
                return text;
            if (underlying == typeof(bool))
                return bool.Parse(text.Trim());
            if (underlying == typeof(double) || underlying == typeof(float) || underlying == typeof(decimal))
            {
                // Named sizes such as Large are accepted for every floating-point property here,
                // while Xamarin.Forms accepts them only where a font size converter applies.
                if (Enum.TryParse<NamedSize>(text.Trim(), true, out var named) && !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                    return Convert.ChangeType(Device_NamedSizes.Size(named), underlying, CultureInfo.InvariantCulture);
                return Convert.ChangeType(double.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture), underlying, CultureInfo.InvariantCulture);
            }
            if (underlying == typeof(int) || underlying == typeof(uint) || underlying == typeof(long) || underlying == typeof(short) || underlying == typeof(byte))
                return Convert.ChangeType(long.Parse(text.Trim(), CultureInfo.InvariantCulture), underlying, CultureInfo.InvariantCulture);
            if (underlying.IsEnum)
                return Enum.Parse(underlying, text.Replace('|', ',').Trim(), true);
            if (underlying == typeof(Color))
                return ParseColor(text.Trim());
            if (underlying == typeof(Thickness))
            {
                var parts = text.Split(',').Select(p => double.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray();
                return parts.Length == 1 ? new Thickness(parts[0]) : parts.Length == 2 ? new Thickness(parts[0], parts[1]) : new Thickness(parts[0], parts[1], parts[2], parts[3]);
            }
            if (underlying == typeof(CornerRadius))
            {
                var parts = text.Split(',').Select(p => double.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray();
                return parts.Length == 1 ? new CornerRadius(parts[0]) : new CornerRadius(parts[0], parts[1], parts[2], parts[3]);
            }
            if (underlying == typeof(GridLength))
                return new GridLengthTypeConverter().ConvertFromInvariantString(text);
            if (underlying == typeof(LayoutOptions) || underlying == typeof(Keyboard))
                return StaticMember(underlying, text.Trim()) ?? throw new FormatException($"'{text}' is not a {underlying.Name}");
            if (typeof(ImageSource).IsAssignableFrom(underlying))
                return ImageSource.FromFile(text);
            if (underlying == typeof(WebViewSource))
                return (WebViewSource)text;
            if (underlying == typeof(TimeSpan))
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (underlying == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            if (underlying == typeof(System.Collections.Generic.IList<string>))
                return text.Split(',').Select(p => p.Trim()).ToList();
            if (underlying == typeof(Uri))
                return new Uri(text, UriKind.RelativeOrAbsolute);
            var fromString = underlying.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == underlying && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(string));
            if (fromString != null)
                return fromString.Invoke(null, new object[] { text });
            // Other types get the raw text, while Xamarin.Forms also tries a TypeConverter
            // attribute on the type or property.
            return text;
        }

        static object StaticMember(Type type, string name) =>
            type.GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)?.GetValue(null)
            ?? type.GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)?.GetValue(null);

        static Color ParseColor(string text)
        {
            if (text.StartsWith("#"))
                return Color.FromHex(text);
            // An unknown name, or an rgb() or hsl() form, gives Color.Default here, while
            // Xamarin.Forms parses those forms and throws for a name it does not know.
            return (Color?)StaticMember(typeof(Color), text) ?? Color.Default;
        }
    }
}

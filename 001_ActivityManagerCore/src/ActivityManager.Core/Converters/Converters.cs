/*
 * Value converters for XAML bindings. Each turns a bound value into what a control shows and falls
 * back to a fixed result (empty text, false, zero or null) on unexpected input. Only the
 * inverse-bool, date, enum and question converters support ConvertBack; the rest throw
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ActivityManager.Core.Models.Dropdown;
using Xamarin.Forms;

namespace ActivityManager.Core.Converters
{
    /// <summary>Image bytes as an image; with no bytes, the image file the parameter names.</summary>
    public class ImageByteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty array counts as no image. The factory builds a new MemoryStream on every
            // call, so the source can be loaded more than once.
            if (value is byte[] bytes && bytes.Length > 0)
                return ImageSource.FromStream(() => new MemoryStream(bytes));
            // Without bytes, the parameter is taken as a file name; with no string parameter the
            // result is null.
            return parameter is string file ? ImageSource.FromFile(file) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>Visible when the list has items.</summary>
    public class ListVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Only ICollection values are counted, so null or a plain IEnumerable gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is ICollection list && list.Count > 0;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class InverseBoolConverter : IValueConverter
    {
        /// <summary>
        /// Null or any non-bool counts as false and so gives true; ConvertBack applies the same
        /// inversion.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    /// <summary>A date as text, in the format the parameter gives (dd/MM/yyyy by default).</summary>
    public class DateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is DateTime date ? date.ToString(parameter as string ?? "dd/MM/yyyy", culture) : string.Empty;

        /// <summary>
        /// Text that fails to parse with the binding culture gives DateTime.MinValue instead of an
        /// error.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            DateTime.TryParse(value as string, culture, DateTimeStyles.None, out var date) ? date : DateTime.MinValue;
    }

    /// <summary>An enum value as its number, and back.</summary>
    public class IntEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is Enum ? System.Convert.ToInt32(value) : 0;

        /// <summary>
        /// Null becomes 0 before Enum.ToObject; a target that is not an enum gets the value
        /// unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            targetType.IsEnum ? Enum.ToObject(targetType, value ?? 0) : value;
    }

    /// <summary>The first of a value's validation messages.</summary>
    public class FirstValidationErrorConverter : IValueConverter
    {
        /// <summary>
        /// No messages, or a value that is not a string sequence, gives empty text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is IEnumerable<string> errors ? errors.FirstOrDefault() ?? string.Empty : string.Empty;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>A dropdown option as its text.</summary>
    public class DropdownConfigurationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as DropdownConfigurationModel)?.Text ?? string.Empty;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>A question field's answer as the switch's state: a bool, or its text ("true"/"yes").</summary>
    public class QuestionConverter : IValueConverter
    {
        /// <summary>
        /// Text matches "true" or "yes" in any case; any other text, such as "1", gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is bool answer ? answer : value != null && (string.Equals(value.ToString(), "true", StringComparison.OrdinalIgnoreCase) || string.Equals(value.ToString(), "yes", StringComparison.OrdinalIgnoreCase));

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is bool answer && answer;
    }
}

/*
 * Defines the base class of the dynamic form fields and the input types built on it. The base
 * constructor adds a title label bound to Title. Each derived constructor then calls AddInput,
 * which appends one input whose own property is bound two-way to Value, so the form's model sees
 * every edit through Value alone. Because the base constructor runs first, the title always sits
 * above the input. The date range writes Value itself instead of binding it, and LabelControl
 * stands apart from the base, showing a value with no input.
 */
using System;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls.Shared
{
    /// <summary>A dynamic field as ExtendedBuildView creates it: its title above its input, the input bound to Value.</summary>
    public class DynamicFieldControl : StackLayout
    {
        /// <summary>
        /// Empty by default, so the label shows nothing until a title is bound.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(DynamicFieldControl), string.Empty);

        /// <summary>
        /// Typed as object so one property can carry text, dates, times and booleans; two-way so
        /// edits reach the field's model.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(DynamicFieldControl), null, BindingMode.TwoWay);

        /// <summary>
        /// Required and Configuration are stored for the page and its bindings; no control here
        /// reads them.
        /// </summary>
        public static readonly BindableProperty RequiredProperty =
            BindableProperty.Create(nameof(Required), typeof(bool), typeof(DynamicFieldControl), false);

        public static readonly BindableProperty ConfigurationProperty =
            BindableProperty.Create(nameof(Configuration), typeof(object), typeof(DynamicFieldControl), null);

        public DynamicFieldControl()
        {
            var title = new CustomLabel();
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            Children.Add(title);
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public bool Required { get => (bool)GetValue(RequiredProperty); set => SetValue(RequiredProperty, value); }
        public object Configuration { get => GetValue(ConfigurationProperty); set => SetValue(ConfigurationProperty, value); }

        /// <summary>Adds the input, its property two-way with Value.</summary>
        protected void AddInput(View input, BindableProperty property, IValueConverter converter = null)
        {
            // The binding's source is this control, not the inherited BindingContext, so the input
            // follows Value whatever context the page sets; the optional converter adapts Value to
            // the input's type.
            input.SetBinding(property, new Binding(nameof(Value), BindingMode.TwoWay, converter, source: this));
            Children.Add(input);
        }
    }

    public class EntryControl : DynamicFieldControl
    {
        public EntryControl() => AddInput(new CustomEntry(), Entry.TextProperty);
    }

    public class TextAreaControl : DynamicFieldControl
    {
        /// <summary>
        /// The editor grows with its text instead of staying at a fixed height.
        /// </summary>
        public TextAreaControl() => AddInput(new CustomEditor { AutoSize = EditorAutoSizeOption.TextChanges }, Editor.TextProperty);
    }

    public class DatePickerControl : DynamicFieldControl
    {
        /// <summary>
        /// DatePicker.Date is a DateTime, so Value holds a DateTime here, just as it holds a
        /// TimeSpan for the time picker and a bool for the question.
        /// </summary>
        public DatePickerControl() => AddInput(new DatePicker(), DatePicker.DateProperty);
    }

    /// <summary>The date range: its first date and its last, kept in Value as "from - to".</summary>
    public class DateRangePickerControl : DynamicFieldControl
    {
        /// <summary>
        /// The two pickers are not bound to Value; the handlers below write it.
        /// </summary>
        readonly DatePicker _from = new DatePicker();
        readonly DatePicker _to = new DatePicker();

        public DateRangePickerControl()
        {
            Children.Add(_from);
            Children.Add(_to);
            // Both handlers write the same string, so whichever date changes, Value holds both
            // dates in the current culture's short date form; setting Value from outside does not
            // move the pickers.
            _from.DateSelected += (s, e) => Value = $"{_from.Date:d} - {_to.Date:d}";
            _to.DateSelected += (s, e) => Value = $"{_from.Date:d} - {_to.Date:d}";
        }
    }

    public class TimePickerControl : DynamicFieldControl
    {
        public TimePickerControl() => AddInput(new TimePicker(), TimePicker.TimeProperty);
    }

    public class DynamicCalendarControl : DynamicFieldControl
    {
        /// <summary>
        /// Built the same way as DatePickerControl, with a plain date picker as its input.
        /// </summary>
        public DynamicCalendarControl() => AddInput(new DatePicker(), DatePicker.DateProperty);
    }

    /// <summary>A yes/no question: its switch holds the answer.</summary>
    public class QuestionControl : DynamicFieldControl
    {
        /// <summary>
        /// Value holds the switch's IsToggled, true for yes.
        /// </summary>
        public QuestionControl() => AddInput(new Switch(), Switch.IsToggledProperty);
    }

    /// <summary>The signature: its strokes come from the device's pad as the image bytes in Value.</summary>
    public class SignaturePadControl : DynamicFieldControl
    {
    }

    /// <summary>A label field: its value, as a title when IsTitle.</summary>
    public class LabelControl : StackLayout
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(LabelControl), null);

        /// <summary>
        /// Here Title is a bool that switches the label to bold, not the title text used by
        /// DynamicFieldControl.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(bool), typeof(LabelControl), false);

        public static readonly BindableProperty LocalisationKeyProperty =
            BindableProperty.Create(nameof(LocalisationKey), typeof(string), typeof(LabelControl), null);

        public LabelControl()
        {
            var label = new CustomLabel();
            label.SetBinding(Label.TextProperty, new Binding(nameof(Value), source: this));
            label.SetBinding(Label.FontAttributesProperty, new Binding(nameof(Title), source: this, converter: new TitleFontConverter()));
            Children.Add(label);
        }

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public bool Title { get => (bool)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        /// <summary>
        /// LocalisationKey is only stored; nothing in this control looks it up.
        /// </summary>
        public string LocalisationKey { get => (string)GetValue(LocalisationKeyProperty); set => SetValue(LocalisationKeyProperty, value); }

        class TitleFontConverter : IValueConverter
        {
            /// <summary>
            /// Only a boxed true gives Bold; false, null or any other value gives None. ConvertBack
            /// throws, but the one-way binding above never calls it.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => value is true ? FontAttributes.Bold : FontAttributes.None;
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
        }
    }
}

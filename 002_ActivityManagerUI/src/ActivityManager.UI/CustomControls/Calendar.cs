/*
 * Holds the calendar's state and look as bindable properties and has no behaviour of its own. A
 * page binds SelectedDate and SpecialDates to its view model and sets the look properties, and the
 * code that draws the month reads them back through these properties. Both SelectedDate and
 * SpecialDates bind two-way, so a date the user picks, or a new set of highlighted dates, flows
 * back to the bound source. Each CLR property only wraps GetValue and SetValue, so a style or
 * binding that sets a bindable property directly has the same effect as the setter.
 */
using System;
using System.Collections.Generic;
using ActivityManager.Core.Models.Calendar;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>The month calendar the note and action forms pick a date with: the selected date, the highlighted dates and how the days look.</summary>
    public class Calendar : ContentView
    {
        /// <summary>
        /// Null by default, meaning no date is chosen; the nullable type lets a binding clear the
        /// selection as well as set it.
        /// </summary>
        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(Calendar), null, BindingMode.TwoWay);

        /// <summary>
        /// Holds a reference to the collection itself: adding to it or removing from it raises no
        /// property change here, and only assigning a different collection does.
        /// </summary>
        public static readonly BindableProperty SpecialDatesProperty =
            BindableProperty.Create(nameof(SpecialDates), typeof(ICollection<SpecialDate>), typeof(Calendar), null, BindingMode.TwoWay);

        /// <summary>
        /// Reads and writes go through the bindable property, so a value set by a binding and one
        /// set in code are the same stored value.
        /// </summary>
        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public ICollection<SpecialDate> SpecialDates
        {
            get => (ICollection<SpecialDate>)GetValue(SpecialDatesProperty);
            set => SetValue(SpecialDatesProperty, value);
        }

        // How the days look: set by the pages, drawn by the platform.
        public static readonly BindableProperty StartDayProperty = BindableProperty.Create(nameof(StartDay), typeof(DayOfWeek), typeof(Calendar), DayOfWeek.Sunday);
        /// <summary>
        /// Color.Default leaves each colour to the platform's own default until a page sets it.
        /// </summary>
        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(Calendar), Color.Default);
        /// <summary>
        /// A whole number with a default of 0, unlike the font sizes, which are doubles.
        /// </summary>
        public static readonly BindableProperty SelectedBorderWidthProperty = BindableProperty.Create(nameof(SelectedBorderWidth), typeof(int), typeof(Calendar), 0);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Calendar), Color.Default);
        public static readonly BindableProperty DatesBackgroundColorProperty = BindableProperty.Create(nameof(DatesBackgroundColor), typeof(Color), typeof(Calendar), Color.Default);
        /// <summary>
        /// FontAttributes is a flags enum, so a page can combine values such as Bold and Italic;
        /// the default is None.
        /// </summary>
        public static readonly BindableProperty SelectedFontAttributesProperty = BindableProperty.Create(nameof(SelectedFontAttributes), typeof(FontAttributes), typeof(Calendar), FontAttributes.None);
        /// <summary>
        /// The three font sizes each default to 14, so dates, weekday names and the selected date
        /// start at the same size.
        /// </summary>
        public static readonly BindableProperty DatesFontSizeProperty = BindableProperty.Create(nameof(DatesFontSize), typeof(double), typeof(Calendar), 14d);
        public static readonly BindableProperty WeekdaysFontSizeProperty = BindableProperty.Create(nameof(WeekdaysFontSize), typeof(double), typeof(Calendar), 14d);
        public static readonly BindableProperty DatesTextColorProperty = BindableProperty.Create(nameof(DatesTextColor), typeof(Color), typeof(Calendar), Color.Default);
        /// <summary>
        /// The text and background colours for days outside the shown month are kept apart from
        /// DatesTextColor and DatesBackgroundColor, so the two kinds of day can differ.
        /// </summary>
        public static readonly BindableProperty DatesTextColorOutsideMonthProperty = BindableProperty.Create(nameof(DatesTextColorOutsideMonth), typeof(Color), typeof(Calendar), Color.Default);
        public static readonly BindableProperty WeekdaysTextColorProperty = BindableProperty.Create(nameof(WeekdaysTextColor), typeof(Color), typeof(Calendar), Color.Default);
        /// <summary>
        /// Colours the calendar's title label separately from the dates and the weekday names.
        /// </summary>
        public static readonly BindableProperty TitleLabelTextColorProperty = BindableProperty.Create(nameof(TitleLabelTextColor), typeof(Color), typeof(Calendar), Color.Default);
        public static readonly BindableProperty SelectedFontSizeProperty = BindableProperty.Create(nameof(SelectedFontSize), typeof(double), typeof(Calendar), 14d);
        public static readonly BindableProperty DatesBackgroundColorOutsideMonthProperty = BindableProperty.Create(nameof(DatesBackgroundColorOutsideMonth), typeof(Color), typeof(Calendar), Color.Default);

        /// <summary>
        /// Each wrapper casts GetValue back to its property's type; before anything is set, a
        /// getter returns the default given to Create above, for example Sunday for StartDay.
        /// </summary>
        public DayOfWeek StartDay { get => (DayOfWeek)GetValue(StartDayProperty); set => SetValue(StartDayProperty, value); }
        public Color SelectedBackgroundColor { get => (Color)GetValue(SelectedBackgroundColorProperty); set => SetValue(SelectedBackgroundColorProperty, value); }
        public int SelectedBorderWidth { get => (int)GetValue(SelectedBorderWidthProperty); set => SetValue(SelectedBorderWidthProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public Color DatesBackgroundColor { get => (Color)GetValue(DatesBackgroundColorProperty); set => SetValue(DatesBackgroundColorProperty, value); }
        public FontAttributes SelectedFontAttributes { get => (FontAttributes)GetValue(SelectedFontAttributesProperty); set => SetValue(SelectedFontAttributesProperty, value); }
        public double DatesFontSize { get => (double)GetValue(DatesFontSizeProperty); set => SetValue(DatesFontSizeProperty, value); }
        public double WeekdaysFontSize { get => (double)GetValue(WeekdaysFontSizeProperty); set => SetValue(WeekdaysFontSizeProperty, value); }
        public Color DatesTextColor { get => (Color)GetValue(DatesTextColorProperty); set => SetValue(DatesTextColorProperty, value); }
        public Color DatesTextColorOutsideMonth { get => (Color)GetValue(DatesTextColorOutsideMonthProperty); set => SetValue(DatesTextColorOutsideMonthProperty, value); }
        public Color WeekdaysTextColor { get => (Color)GetValue(WeekdaysTextColorProperty); set => SetValue(WeekdaysTextColorProperty, value); }
        public Color TitleLabelTextColor { get => (Color)GetValue(TitleLabelTextColorProperty); set => SetValue(TitleLabelTextColorProperty, value); }
        public double SelectedFontSize { get => (double)GetValue(SelectedFontSizeProperty); set => SetValue(SelectedFontSizeProperty, value); }
        public Color DatesBackgroundColorOutsideMonth { get => (Color)GetValue(DatesBackgroundColorOutsideMonthProperty); set => SetValue(DatesBackgroundColorOutsideMonthProperty, value); }
    }
}

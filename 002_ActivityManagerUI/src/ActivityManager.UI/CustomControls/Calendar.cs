using System;
using System.Collections.Generic;
using ActivityManager.Core.Models.Calendar;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>The month calendar the note and action forms pick a date with: the selected date, the highlighted dates and how the days look.</summary>
    public class Calendar : ContentView
    {
        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(Calendar), null, BindingMode.TwoWay);

        public static readonly BindableProperty SpecialDatesProperty =
            BindableProperty.Create(nameof(SpecialDates), typeof(ICollection<SpecialDate>), typeof(Calendar), null, BindingMode.TwoWay);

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

        public DayOfWeek StartDay { get; set; }
        public Color SelectedBackgroundColor { get; set; }
        public double SelectedBorderWidth { get; set; }
        public Color BorderColor { get; set; }
        public Color DatesBackgroundColor { get; set; }
        public FontAttributes SelectedFontAttributes { get; set; }
        public double DatesFontSize { get; set; }
        public double WeekdaysFontSize { get; set; }
        public Color DatesTextColor { get; set; }
        public Color DatesTextColorOutsideMonth { get; set; }
        public Color WeekdaysTextColor { get; set; }
        public Color TitleLabelTextColor { get; set; }
        public double SelectedFontSize { get; set; }
        public Color DatesBackgroundColorOutsideMonth { get; set; }
    }
}

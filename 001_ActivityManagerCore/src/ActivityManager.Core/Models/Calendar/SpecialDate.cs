using System;
using Xamarin.Forms;

namespace ActivityManager.Core.Models.Calendar
{
    /// <summary>
    /// Represents a date that has special styling or behaviors in a Calendar.
    /// </summary>
    public class SpecialDate
    {
        public SpecialDate(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; set; }

        public FontAttributes? FontAttributes { get; set; }

        public string FontFamily { get; set; }

        public int? BorderWidth { get; set; }

        public double? FontSize { get; set; }

        public bool Selectable { get; set; }

        public FileImageSource BackgroundImage { get; set; }

        /// <summary>
        /// Gets or sets the background pattern for when the BackgroundImage needs to be repeated based on a pattern
        /// </summary>
        /// <value>The background pattern.</value>
        public BackgroundPattern BackgroundPattern { get; set; }
    }
    public partial class BackgroundPattern
    {
        protected int columns;
        public BackgroundPattern(int columns)
        {
            this.columns = columns;
        }
        /// <summary>
        /// Sums HeightPercent of the cells above index t in its column, with cells in row-major
        /// order; for columns 3 and t 7 that is Pattern[4] plus Pattern[1]. Columns must be
        /// positive.
        /// </summary>
        public float GetTop(int t)
        {
            var top = 0F;
            var i = t - columns;
            while (i > -1)
            {
                top = top + Pattern[i].HeightPercent;
                i = i - columns;
            }
            return top;
        }
        /// <summary>
        /// Sums WidthPercent of the cells left of index l in its row, stopping at the previous
        /// row's last cell; for columns 3 and l 5 that is Pattern[4] plus Pattern[3].
        /// </summary>
        public float GetLeft(int l)
        {
            var left = 0F;
            for (int i = l - 1; i > -1; i--)
            {
                if ((i + 1) % columns != 0)
                {
                    left = left + Pattern[i].WidthPercent;
                }
                else
                {
                    break;
                }
            }
            return left;
        }
    }
}

using System.Collections.Generic;

namespace ActivityManager.Core.Models.Calendar
{
    public partial class BackgroundPattern
    {
        /// <summary>
        /// Starts as an empty list, so cells can be added without a null check.
        /// </summary>
        public List<Pattern> Pattern { get; set; } = new List<Pattern>();
    }

    /// <summary>One cell of a background pattern, as percentages of the day's width and height.</summary>
    public class Pattern
    {
        public float WidthPercent { get; set; }
        public float HeightPercent { get; set; }
    }
}

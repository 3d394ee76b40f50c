/*
 * Holds a time span as separate start and end hours and minutes.
 */
namespace ActivityManager.Core.Models.Common
{
    public class TimeRangeModel
    {
        public int StartHour { get; set; }
        public int StartMinute { get; set; }
        public int EndHour { get; set; }
        public int EndMinute { get; set; }
    }
}

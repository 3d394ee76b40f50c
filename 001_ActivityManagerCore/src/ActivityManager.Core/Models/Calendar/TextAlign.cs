/*
 * Each value adds a horizontal bit (1, 2 or 4) to a vertical bit (8, 16 or 32); for example,
 * RightBottom is 4 + 32 = 36.
 */
using ActivityManager.Core.Models;

namespace ActivityManager.Core.Models.Calendar
{
    public enum TextAlign
      {
        LeftTop = 9,
        LeftCenter = 17,
        LeftBottom = 33,
        CenterTop = 10,
        Middle = 18,
        CenterBottom = 34,
        RightTop = 12,
        RightCenter = 20,
        RightBottom = 36,
    }
}

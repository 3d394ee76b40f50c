/*
 * Shared colours, each parsed once from a hex string when the class is first used, so that views
 * reference one instance of each colour instead of repeating the codes.
 */
using Xamarin.Forms;

namespace ActivityManager.Core.Constants
{
    public static class ColorConstants
    {
        public static readonly Color AppBackground = Color.FromHex("#F2F2F2");
        public static readonly Color AppRed = Color.FromHex("#C8102E");
        public static readonly Color AppSoftRed = Color.FromHex("#F4C7CE");
        public static readonly Color LightGray = Color.FromHex("#E0E0E0");
        public static readonly Color ToastFail = Color.FromHex("#C8102E");
        public static readonly Color ToastSuccess = Color.FromHex("#2E7D32");
    }
}

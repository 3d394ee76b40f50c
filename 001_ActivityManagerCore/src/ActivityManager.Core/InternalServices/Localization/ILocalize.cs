/*
 * Reads the current CultureInfo and sets a new locale, which also returns a CultureInfo.
 */
using System.Globalization;

namespace ActivityManager.Core.InternalServices.Localization
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        CultureInfo SetLocale(CultureInfo ci);
    }
}

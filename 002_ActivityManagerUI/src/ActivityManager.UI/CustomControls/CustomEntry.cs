using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>The app's text entry (its platform renderer draws it without the native underline).</summary>
    public class CustomEntry : Entry
    {
    }
}

using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>The app's list (its platform renderer draws it without the native highlight).</summary>
    public class CustomListView : ListView
    {
    }
}

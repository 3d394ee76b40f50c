using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>The app's multi-line text box (its platform renderer draws it without the native underline).</summary>
    public class CustomEditor : Editor
    {
    }
}

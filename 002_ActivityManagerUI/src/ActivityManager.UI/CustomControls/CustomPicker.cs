using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>The app's picker (its platform renderer draws it with the app's border).</summary>
    public class CustomPicker : Picker
    {
    }
}

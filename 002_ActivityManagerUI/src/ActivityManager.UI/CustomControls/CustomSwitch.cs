using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>The app's switch (its platform renderer draws it in the client's colours).</summary>
    public class CustomSwitch : Switch
    {
    }
}

using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>The app's slider (its platform renderer draws it in the client's colours).</summary>
    public class CustomSlider : Slider
    {
    }
}

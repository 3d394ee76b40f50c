using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>The app's frame (its platform renderer draws the border without a shadow).</summary>
    public class CustomFrame : Frame
    {
    }
}

using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    public class CustomButton : Button
    {
        public CustomButton()
        {
            this.SetDynamicResource(StyleProperty, "buttonStyle");
        }
    }
}

/*
 * Applies the dynamic resource style keyed buttonStyle to each new CustomButton.
 */
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    public partial class CustomButton : Button
    {
        public CustomButton()
        {
            this.SetDynamicResource(StyleProperty, "buttonStyle");
        }
    }
}

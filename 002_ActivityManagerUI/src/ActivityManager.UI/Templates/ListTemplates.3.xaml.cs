using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Templates
{
    public partial class ListTemplates : ResourceDictionary
    {
    }
}

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Templates
{
    [global::Xamarin.Forms.Xaml.XamlFilePath("Templates\\ListTemplates.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ListTemplates : ResourceDictionary
    {
    }
}

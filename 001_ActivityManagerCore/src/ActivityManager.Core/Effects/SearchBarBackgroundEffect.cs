using Xamarin.Forms;

namespace ActivityManager.Core.Effects
{
    /// <summary>The search bars' background, drawn by the platform effect registered under this id.</summary>
    public class SearchBarBackgroundEffect : RoutingEffect
    {
        public SearchBarBackgroundEffect() : base("ActivityManager.SearchBarBackgroundEffect")
        {
        }
    }
}

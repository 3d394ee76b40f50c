/*
 * Supplies translated strings to XAML markup. Each use resolves the translation service from the
 * MvvmCross container and blocks on a lookup keyed by Text. If nothing comes back, it falls back
 * to the key itself.
 */
using System;
using System.Resources;
using System.Reflection;
using Xamarin.Forms.Xaml;
using MvvmCross;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Globalization;
using ActivityManager.Core.InternalServices.Localization;

namespace ActivityManager.Core.InternalServices.Translation
{
    /// <summary>
    /// Makes Text the content property, so the key can be given as the extension's content.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        ILocalize Localizer;
        readonly ITranslationService _translationService;
        public string Text { get; set; }

        public TranslateExtension()
        {
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            }
            else if (Device.RuntimePlatform == Device.UWP)
            {
                Mvx.TryResolve(out Localizer);
                if (Localizer != null)
                {
                    ci = Localizer.GetCurrentCultureInfo();
                }
            }

            // ProvideValue calls this service for every lookup.
            Mvx.TryResolve(out _translationService);
        }

        CultureInfo ci;
        const string ResourceId = "ActivityManager.Core.Resources.Strings";

        static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        /// <summary>
        /// Null Text yields an empty string. Otherwise Text is both the key and the default, so a
        /// key "Save" with no translation comes back as "Save".
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {            
            if (Text == null)
                return string.Empty;

            if (ci == null)
                ci = new CultureInfo("en");

            // ProvideValue must return synchronously, so the async lookup runs on the thread pool
            // and Result blocks until it finishes.
            var ret = Task.Run(() => _translationService.GetString(Text, Text)).Result;
            // Covers a service that returns null instead of the supplied default.
            if (ret == null)
                ret = Text;
            return ret;
        }
    }
}

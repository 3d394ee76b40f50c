/*
 * Tests how translated phrases are chosen. The first test wires the IoC container and
 * DependencyService by hand, writes a translation file and calls the in-memory cache translation
 * service directly, with FixedLocalize changing culture between calls. The second drives the
 * running app: it picks Spanish on the account page, checks the menu and a phrase that falls back
 * to English, then switches back to English (UK). TestData gives a test a fresh data folder
 * through an environment variable.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices;
using ActivityManager.Core.InternalServices.Caching;
using ActivityManager.Core.InternalServices.Localization;
using ActivityManager.Core.InternalServices.Storage;
using ActivityManager.Core.InternalServices.Translation.Model;
using ActivityManager.Host;
using MvvmCross.IoC;
using Xamarin.Forms;
using Xunit;

namespace ActivityManager.Tests
{
    public class TranslationTests
    {
        /// <summary>
        /// Returns whatever culture the test sets, starting with es-ES.
        /// </summary>
        class FixedLocalize : ILocalize
        {
            public CultureInfo Culture = new CultureInfo("es-ES");
            public CultureInfo GetCurrentCultureInfo() => Culture;
            public CultureInfo SetLocale(CultureInfo ci) => Culture = ci;
        }

        [Fact]
        public async Task GetStringGivesTheCurrentCultureThenEnglishThenTheDefault()
        {
            TestData.UseFreshFolder();
            // A new container, so the service resolves the registrations made just below.
            var ioc = MvxIoCContainer.Initialize();
            ioc.RegisterSingleton<IFileSystemService>(new FileSystemService());
            ioc.RegisterSingleton<IInMemoryCache<TranslationModel>>(new InMemoryCache<TranslationModel>());
            var localize = new FixedLocalize();
            DependencyService.RegisterSingleton<ILocalize>(localize);

            // The file is stored before the service is created, so the service reads these
            // phrases.
            await new FileSystemService().StoreObject("Translations.json", new TranslationModel
            {
                Phrase = new List<Phrase>
                {
                    new Phrase { name = "Login", translation = new[] { new PhraseTranslation { culture = "en", Value = "Log in" }, new PhraseTranslation { culture = "es", Value = "Iniciar sesión" } } },
                    new Phrase { name = "Logout", translation = new[] { new PhraseTranslation { culture = "en", Value = "Log out" } } },
                    new Phrase { name = "Notes", translation = new[] { new PhraseTranslation { culture = "fr", Value = "Notes (fr)" } } }
                }
            });

            var service = new InMemoryCacheTranslationService();

            // es-ES matches the es entry.
            Assert.Equal("Iniciar sesión", await service.GetString("Login", "Login"));
            // There is no Spanish entry, so the English one is returned.
            Assert.Equal("Log out", await service.GetString("Logout", "Logout"));
            // There is only French, so neither the culture nor English matches, and the default
            // argument comes back.
            Assert.Equal("Notes", await service.GetString("Notes", "Notes"));
            // An unknown key also returns the default.
            Assert.Equal("Unknown", await service.GetString("Missing", "Unknown"));

            // The next call uses the new culture, and en-GB picks the en entry.
            localize.Culture = new CultureInfo("en-GB");
            Assert.Equal("Log in", await service.GetString("Login", "Login"));
        }

        [Fact]
        public async Task TheServersPhrasesShowOnThePagesAndEspanolTurnsTheMenuSpanish()
        {
            await using var app = await AppHarness.Start();
            await User.LogIn("alice", "Passw0rd!");
            await User.Menu("My Account");
            // The picker shows the current language once the page has loaded.
            await User.Until(() => Screen.Render().Contains("LanguagePicker: <English (UK)>"));
            Assert.True(Screen.Pick("LanguagePicker", "Español"));
            await Screen.Settle();
            // Menu opens the master menu and reports whether it did.
            Assert.True(Screen.Menu());
            // The Tasks entry now shows its Spanish label.
            Assert.Contains("(Calendar) | Tareas", Screen.Render());
            // A phrase with no Spanish comes in English, not as its key.
            await User.Tap("Enviadas");
            await User.Until(() => Screen.Render().Contains("No submitted tasks on this device"));
            Assert.Contains("No submitted tasks on this device", Screen.Render());
            Assert.True(Screen.Menu());
            await User.Tap("Mi cuenta");
            // The language is set back to English (UK) before the harness is disposed.
            Assert.True(Screen.Pick("LanguagePicker", "English (UK)"));
            await Screen.Settle();
        }
    }

    static class TestData
    {
        /// <summary>Points the app data folder at a new temp folder.</summary>
        public static string UseFreshFolder()
        {
            // A random name under a shared temp subfolder gives each call a new folder.
            var folder = Path.Combine(Path.GetTempPath(), "am-tests", Path.GetRandomFileName());
            // The variable is set for the whole process, so it applies to everything started after
            // this call.
            System.Environment.SetEnvironmentVariable("ACTIVITYMANAGER_DATA", folder);
            return folder;
        }
    }
}

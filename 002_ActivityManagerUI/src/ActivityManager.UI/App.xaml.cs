/*
 * Sets up the Xamarin.Forms application and applies a per-client theme. The constructor loads the
 * XAML, starts Akavache on a SQLite provider and turns on version tracking. OnStart then fetches
 * the client configuration through the MvvmCross container and hands it to ChangeTheme.
 * ChangeTheme writes colours, a button font size and a font family into
 * Application.Current.Resources under fixed keys, and falls back to ResetTheme's built-in values
 * when there is no configuration. SetupFont turns a font family name into the string each platform
 * expects. On iOS and Android, OnStart also subscribes to the "general" Firebase topic and
 * attaches push-notification handlers.
 */
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.ViewModels;
using ActivityManager.UI.Views;
using Akavache;
using Akavache.Sqlite3;
using MvvmCross;
using MvvmCross.Forms.Presenters;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using SQLitePCL;
using System;
using System.Reactive.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Xamarin.Forms.Application
    {
        /// <summary>The page the app shows, as MainView records it.</summary>
        public Page CurrentPage { get; set; }

        public App()
        {
            // Loads the XAML, including its resource dictionary, before any later code reads or
            // replaces entries in Resources.
            InitializeComponent();
            // Registrations.Start sets the Akavache application name and runs the given
            // initializer, which picks SQLitePCL's bundled provider before any cache is opened.
            Registrations.Start("Activity Manager", () =>
            {
                SQLitePCL.Batteries_V2.Init();
            });
            // Freezing the provider keeps later SQLitePCL initialisation from swapping out the one
            // chosen above.
            SQLitePCL.raw.FreezeProvider(true);

            // Swap for Activity Manager Akavache DB
            Akavache.BlobCache.ApplicationName = "Activity Manager";
            // DateTime values read back from the blob cache come out with Utc kind, whatever kind
            // they had when stored.
            Akavache.BlobCache.ForcedDateTimeKind = DateTimeKind.Utc;
            BlobCache.Secure.InsertObject("dummy", "dummy");
            // Records the current version and build, so Xamarin.Essentials can later report first
            // launches and version history.
            VersionTracking.Track();
        }

        /// <summary>
        /// Being async void, this method returns to the framework at the first await, so the theme
        /// is applied only once the configuration arrives. Until then the first page can show the
        /// XAML or previous resource values.
        /// </summary>
        protected async override void OnStart()
        {
            Serilog.Log.Verbose("Application Start.");
            // Looks up the ISharedVariables service in the MvvmCross IoC container.
            MvvmCross.Mvx.IoCProvider.TryResolve(out ISharedVariables _sharedVariables);
            var config = await _sharedVariables.GetClientConfig();
            // If GetClientConfig gives null, ChangeTheme falls through to ResetTheme, so the
            // defaults are applied instead.
            App.ChangeTheme(config);
            Serilog.Log.Verbose("Changed Theme");

            // The device-service call is queued onto the main thread because it changes native app
            // appearance, and it runs only on iOS.
            if (Device.RuntimePlatform == "iOS")
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Xamarin.Forms.DependencyService.Get<IDeviceService>().SetAppColor(false);
                    Serilog.Log.Verbose("Set App Colour");
                });

            // Firebase push notifications are wired up only on the two phone platforms.
            // Subscribing to the "general" topic lets the device receive messages sent to that
            // topic.
            if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android")
            {
                // subscribe for general notification events if any
                CrossFirebasePushNotification.Current.Subscribe("general");

                // Handle Notification Changed
                CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
                {
                };

                // Handle push notification when app is running
                CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
                {
                    try
                    {
                        bool notifBody = p.Data.ContainsKey("body");
                    }
                    catch (Exception)
                    {
                    }
                };

                // Handle push notification response event if any
                CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
                {
                    foreach (var data in p.Data)
                    {
                    }

                    if (!string.IsNullOrEmpty(p.Identifier))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                        });
                    }
                    else if (p.Data.ContainsKey("color"))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                        });
                    }
                    else
                    {
                        bool title = p.Data.ContainsKey("aps.alert.title");
                    }
                };

                // Handle push notification response action if any
                CrossFirebasePushNotification.Current.OnNotificationAction += (s, p) =>
                {
                    if (!string.IsNullOrEmpty(p.Identifier))
                    {
                        foreach (var data in p.Data)
                        {
                        }
                    }
                };

                // Handle push notification dismissed
                CrossFirebasePushNotification.Current.OnNotificationDeleted += (s, p) =>
                {
                };

                // Logged once all the Firebase handlers above are attached.
                Serilog.Log.Verbose("Initialised Firebase Notifications");
            }
        }

        protected async override void OnSleep()
        {
            Serilog.Log.Verbose("Application Sleep.");
        }

        protected override void OnResume()
        {
            Serilog.Log.Verbose("Application Wake.");
        }

        void OnLogListener(string key, string value)
        {
            Serilog.Log.Verbose($"App - OnLogListener - {key}: {value}");
        }

        #region Configuration Handling

        /// <summary>
        /// Overrides a resource only when the configuration supplies a value for it. An empty
        /// string or a non-positive size leaves whatever value the resource already holds. A null
        /// configuration replaces every key with ResetTheme's defaults.
        /// </summary>
        public static void ChangeTheme(ActivityManager.Core.Models.ClientService.ClientConfiguration config)
        {
            if (config != null)
            {
                // Color.FromHex parses strings such as "#b71234". The same pattern repeats for
                // each colour key below.
                if (!string.IsNullOrEmpty(config.PrimaryColor))
                {
                    Xamarin.Forms.Application.Current.Resources["primaryColor"] = Xamarin.Forms.Color.FromHex(config.PrimaryColor);
                }
                if (!string.IsNullOrEmpty(config.SecondaryColor))
                {
                    Xamarin.Forms.Application.Current.Resources["secondaryColor"] = Xamarin.Forms.Color.FromHex(config.SecondaryColor);
                }

                if (!string.IsNullOrEmpty(config.ButtonBackgroundColor))
                {
                    Xamarin.Forms.Application.Current.Resources["buttonBackgroundColor"] = Xamarin.Forms.Color.FromHex(config.ButtonBackgroundColor);
                }

                // A ButtonFontSize of 0 or less counts as not set, and the current buttonFontSize
                // resource stays.
                if (config.ButtonFontSize > 0)
                {
                    Xamarin.Forms.Application.Current.Resources["buttonFontSize"] = config.ButtonFontSize;
                }

                if (!string.IsNullOrEmpty(config.ButtonTextColor))
                {
                    Xamarin.Forms.Application.Current.Resources["buttonTextColor"] = Xamarin.Forms.Color.FromHex(config.ButtonTextColor);
                }
                if (!string.IsNullOrEmpty(config.LabelTextColor))
                {
                    Xamarin.Forms.Application.Current.Resources["labelTextColor"] = Xamarin.Forms.Color.FromHex(config.LabelTextColor);
                }
                if (!string.IsNullOrEmpty(config.TextBoxTextColor))
                {
                    // The configuration's TextBoxTextColor is stored under the "entryTextColor"
                    // key, which is the same key ResetTheme writes.
                    Xamarin.Forms.Application.Current.Resources["entryTextColor"] = Xamarin.Forms.Color.FromHex(config.TextBoxTextColor);
                }

                if (!string.IsNullOrEmpty(config.FontFamily))
                {
                    // The stored value is the platform-specific font string, not the raw name. For
                    // example, "Open Sans" on Android becomes "OpenSans-Regular.ttf#Open Sans".
                    Xamarin.Forms.Application.Current.Resources["defaultFontFamily"] = SetupFont(config.FontFamily);
                }
            }
            else //No client config - Use defaults
            {
                // ResetTheme runs only when config is null, not when a configuration exists but
                // leaves some fields empty.
                ActivityManager.UI.App.ResetTheme();
            }
        }

        /// <summary>
        /// Writes all eight theme keys unconditionally, so it replaces any values an earlier
        /// ChangeTheme set.
        /// </summary>
        public static void ResetTheme()
        {
            Xamarin.Forms.Application.Current.Resources["primaryColor"] = Xamarin.Forms.Color.FromHex("#FFFFFF");
            Xamarin.Forms.Application.Current.Resources["secondaryColor"] = Xamarin.Forms.Color.FromHex("#b71234");

            Xamarin.Forms.Application.Current.Resources["buttonBackgroundColor"] = Xamarin.Forms.Color.FromHex("#b71234");
            // Stored as a double because Xamarin.Forms FontSize properties are doubles.
            Xamarin.Forms.Application.Current.Resources["buttonFontSize"] = 16d;
            Xamarin.Forms.Application.Current.Resources["buttonTextColor"] = Xamarin.Forms.Color.FromHex("#000000");

            Xamarin.Forms.Application.Current.Resources["entryTextColor"] = Xamarin.Forms.Color.FromHex("#000000");
            Xamarin.Forms.Application.Current.Resources["labelTextColor"] = Xamarin.Forms.Color.FromHex("#000000");

            // The default font goes through SetupFont too, so it gets the same per-platform form
            // as client fonts.
            Xamarin.Forms.Application.Current.Resources["defaultFontFamily"] = ActivityManager.UI.App.SetupFont("Roboto");
        }

        /// <summary>
        /// Maps a font family name to the form each platform resolves. Android gets "file#family",
        /// iOS gets the bare family name, and UWP gets "/Assets/Fonts/file#family".
        /// </summary>
        private static string SetupFont(string buttonFont)
        {
            // Names match exactly and case-sensitively, so "roboto" goes to the default branch
            // instead of the "Roboto" case.
            switch (buttonFont)
            {
                // Each case has its own inner switch over the platform. A platform other than
                // Android, iOS or UWP breaks out of the inner switch and reaches the final return.
                case "BRATAVIK Emeric":
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android: return "BRATAVIKEmericRegular.otf#BRATAVIK Emeric";
                        case Device.iOS: return "BRATAVIK Emeric";
                        case Device.UWP: return "/Assets/Fonts/BRATAVIKEmericRegular.otf#BRATAVIK Emeric";
                    }
                    break;
                case "Bentley":
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android: return "BentleyRegular.ttf#Bentley";
                        case Device.iOS: return "Bentley";
                        case Device.UWP: return "/Assets/Fonts/BentleyRegular.ttf#Bentley";
                    }
                    break;
                case "Jalberex Life":
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android: return "JalberexLifeRegular.ttf#Jalberex Life";
                        case Device.iOS: return "Jalberex Life";
                        case Device.UWP: return "/Assets/Fonts/JalberexLifeRegular.ttf#Jalberex Life";
                    }
                    break;
                case "VelvoZa":
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android: return "VelvoZa.otf#VelvoZa";
                        case Device.iOS: return "VelvoZa";
                        case Device.UWP: return "/Assets/Fonts/VelvoZa.otf#VelvoZa";
                    }
                    break;
                // Explicit "Roboto" and the default branch return identical strings, so
                // ResetTheme's choice and any unknown name both end up with Roboto.
                case "Roboto":
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android: return "RobotoRegular.woff2#Roboto";
                        case Device.iOS: return "Roboto";
                        case Device.UWP: return "/Assets/Fonts/RobotoRegular.woff2#Roboto";
                    }
                    break;
                case "ZalviriosansHeadRegular":
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android: return "ZalvirioSansHeadKRRegular.ttf#ZalviriosansHeadRegular";
                        case Device.iOS: return "ZalviriosansHeadRegular";
                        case Device.UWP: return "/Assets/Fonts/ZalvirioSansHeadKRRegular.ttf#ZalviriosansHeadRegular";
                    }
                    break;
                case "Open Sans":
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android: return "OpenSans-Regular.ttf#Open Sans";
                        case Device.iOS: return "Open Sans";
                        case Device.UWP: return "/Assets/Fonts/OpenSans-Regular.ttf#Open Sans";
                    }
                    break;
                case "FOR smart Sans":
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android: return "FORsmartSans-Regular.otf#FOR smart Sans";
                        case Device.iOS: return "FOR smart Sans";
                        case Device.UWP: return "/Assets/Fonts/FORsmartSans-Regular.otf#FOR smart Sans";
                    }
                    break;
                // Any name not listed above, such as "Arial", is treated as Roboto. For example,
                // on iOS it returns "Roboto".
                default:
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android: return "RobotoRegular.woff2#Roboto";
                        case Device.iOS: return "Roboto";
                        case Device.UWP: return "/Assets/Fonts/RobotoRegular.woff2#Roboto";
                    }
                    break;
            }

            // Reached only on platforms other than Android, iOS and UWP. The empty string is then
            // stored as defaultFontFamily.
            return string.Empty;
        }
        #endregion
    }
}

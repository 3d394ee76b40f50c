/*
 * Exposes three app settings as static typed properties over the Plugin.Settings store. Each
 * getter reads its key and returns the constant default when nothing has been stored yet, and each
 * setter writes the new value straight back. Nothing is cached, so every read and write goes to
 * the store.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace ActivityManager.Core.InternalServices.Helpers
{
  public static class ApplicationSettings
    {
        private const string OnlineToggleKey = "OnlineToggle";

        private const string SelectedLanguageIndexKey = "SelectedLanguageIndex";

        private const string ClientsUrlKey = "ClientsUrl";


        private static readonly bool OnlineToggleDefault = true;

        private static readonly int SelectedLanguageIndexDefault = 0;

        private static readonly string ClientsUrlDefault = "http://127.0.0.1:5080/api/v3/client/getall";



        /// <summary>
        /// Resolved again on every access rather than held in a field, so all properties always use
        /// whatever CrossSettings.Current returns at that moment.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        /// <summary>
        /// Reads true until something sets it.
        /// </summary>
        public static bool DebugOnlineToggle
        {
            get
            {
                return AppSettings.GetValueOrDefault(OnlineToggleKey, OnlineToggleDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(OnlineToggleKey, value);
            }
        }

        public static int SelectedLanguageIndex
        {
            get
            {
                return AppSettings.GetValueOrDefault(SelectedLanguageIndexKey, SelectedLanguageIndexDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SelectedLanguageIndexKey, value);
            }
        }

        /// <summary>
        /// Returns the built-in loopback address until a value is stored under ClientsUrlKey.
        /// </summary>
        public static string ClientsUrl
        {
            get
            {
                return AppSettings.GetValueOrDefault(ClientsUrlKey, ClientsUrlDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ClientsUrlKey, value);
            }
        }

    }
}

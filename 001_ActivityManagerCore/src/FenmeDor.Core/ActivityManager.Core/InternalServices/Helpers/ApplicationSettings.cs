using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace ActivityManager.Core.InternalServices.Helpers
{
  public static class ApplicationSettings
    {
        private const string OnlineToggleKey = "OnlineToggle";

        private const string SelectedLanguageIndexKey = "SelectedLanguageIndex";


        private static readonly bool OnlineToggleDefault = true;

        private static readonly int SelectedLanguageIndexDefault = 0;



        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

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

    }
}

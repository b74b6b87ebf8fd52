/*
 * Stores one string in the platform's persistent settings through Plugin.Settings'
 * CrossSettings.Current, always under key settings_key; reads return an empty string until a value
 * has been written.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace ElneRen.Helpers
{
    public static class Settings
    {
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        private const string SettingsKey = "settings_key";
        private static readonly string SettingsDefault = string.Empty;

        public static string GeneralSettings
        {
            get
            {
                return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SettingsKey, value);
            }
        }
    }
}

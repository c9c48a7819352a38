using System;
using System.Globalization;
using TelriRa.AutomationPortal.Api.UserSettings;

namespace TelriRa.AutomationPortal.MainToolbar
{
    internal static class UserSettingsExtensions
    {
        /// <summary>
        /// Gets the user setting <paramref name="key"/> of a section (the settings are one flat list of keys: the section
        /// only groups them), converted to <typeparamref name="T"/>; default when it is not set.
        /// </summary>
        public static T GetPropertyOrDefault<T>(this IUserSettings userSettings, string section, string key)
        {
            string value = userSettings.GetProperty(key);
            // An unset key gives default(T), such as 0 or null. Values are converted with the
            // invariant culture, so "1.5" reads as 1.5 on any locale.
            return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}

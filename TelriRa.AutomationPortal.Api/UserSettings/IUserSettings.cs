/*
 * Declares user settings stored as named strings: set, get, get with a default, and remove.
 */
namespace TelriRa.AutomationPortal.Api.UserSettings
{
    public interface IUserSettings
    {
        void SetProperty(string propertyName, string value);
        string GetProperty(string propertyName);
        string GetPropertyOrDefault(string propertyName, string defaultValue);
        bool RemoveProperty(string propertyName);
    }
}

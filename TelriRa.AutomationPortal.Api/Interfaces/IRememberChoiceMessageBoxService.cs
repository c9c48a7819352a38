namespace TelriRa.AutomationPortal.Api.Interfaces
{
    /// <summary>
    /// Asks the user a question and can remember the answer in the user setting named
    /// <c>userSettingPropertyName</c>; a remembered answer is returned without asking.
    /// </summary>
    public interface IRememberChoiceMessageBoxService
    {
        /// <summary>
        /// A stored answer is returned without showing anything; the setting name selects where it
        /// is kept.
        /// </summary>
        bool? ShowMessageBoxOrGetStoredChoice(string userSettingPropertyName, string caption, string message);

        bool? ShowYesNoOrGetStoredChoice(string userSettingPropertyName, string caption, string message);

        /// <returns>null when the user cancelled.</returns>
        bool? ShowYesNoCancelOrGetStoredChoice(string userSettingPropertyName, string caption, string message);
    }
}

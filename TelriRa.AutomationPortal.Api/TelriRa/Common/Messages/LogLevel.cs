/*
 * Defines message log levels with fixed values from 0 to 8.
 */
namespace TelriRa.Common.Messages
{
    public enum LogLevel
    {
        None = 0,
        Debug = 1,
        Information = 2,
        Warning = 3,
        Error = 4,
        Popup = 5,
        Success = 6,
        Critical = 7,
        UserError = 8,
        /// <summary>
        /// Alias of Information, value 2.
        /// </summary>
        Info = Information
    }
}

using System;
using System.Collections.ObjectModel;

namespace TelriRa.Common.Messages
{
    public interface IMessageService
    {
        event EventHandler LastGenerateTimeChanged;

        /// <summary>
        /// Raised when the messages have been loaded anew, e.g. from the file of the project that was opened.
        /// </summary>
        event EventHandler MessagesReloaded;
        ObservableCollection<IMessageCategory> Categories { get; }
        DateTime LastGenerateTime { get; set; }
        void AddMessage(string text, LogLevel logLevel);
        void AddMessage(string category, string text, LogLevel logLevel);
        void ClearMessages();
        void LoadMessages();
    }
}

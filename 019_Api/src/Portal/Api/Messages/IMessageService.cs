using System;
using System.Collections.ObjectModel;

namespace TelriRa.Common.Messages
{
    public interface IMessageService
    {
        event EventHandler LastGenerateTimeChanged;
        ObservableCollection<IMessageCategory> Categories { get; }
        DateTime LastGenerateTime { get; set; }
        void AddMessage(string text, LogLevel logLevel);
        void AddMessage(string category, string text, LogLevel logLevel);
        void ClearMessages();
        void LoadMessages();
    }
}

/*
 * Declares a named category of observable messages, with an add method taking timestamp, text and
 * level.
 */
using System;
using System.Collections.ObjectModel;

namespace TelriRa.Common.Messages
{
    public interface IMessageCategory
    {
        string Name { get; set; }
        void AddMessage(DateTime timeStamp, string text, LogLevel logLevel);
        ObservableCollection<IMessage> Messages { get; }
    }
}

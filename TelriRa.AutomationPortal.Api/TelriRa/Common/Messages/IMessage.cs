/*
 * Declares a settable log message: timestamp, category, text and log level.
 */
using System;

namespace TelriRa.Common.Messages
{
    public interface IMessage
    {
        DateTime TimeStamp { get; set; }
        string Category { get; set; }
        string Text { get; set; }
        LogLevel LogLevel { get; set; }
    }

}

using System;
using TelriRa.Common.Messages;
namespace TelriRa.AutomationPortal.Messages.Private.Services
{
    /// <summary>
    /// This class defines a message
    /// </summary>
    internal class Message : IMessage
    {
        /// <summary>
        /// The time when the message was generated
        /// </summary>
        public DateTime TimeStamp
        {
            get => timeStamp;
            // Stored as given, with no conversion or check, so the caller's DateTimeKind is kept.
            set => timeStamp = value;
        }

        /// <summary>
        /// The category in which the message was generated
        /// </summary>
        public string Category
        {
            get => category;
            set => category = value;
        }

        /// <summary>
        /// The message text
        /// </summary>
        public string Text
        {
            get => text;
            set => text = value;
        }

        /// <summary>
        /// The log severity
        /// </summary>
        public LogLevel LogLevel
        {
            get => logLevel;
            set => logLevel = value;
        }

        /// <summary>
        /// Unset fields keep their defaults: TimeStamp is DateTime.MinValue, Category and Text are
        /// null, and LogLevel is its zero value.
        /// </summary>
        private DateTime timeStamp;
        private string category;
        private string text;
        private LogLevel logLevel;
    }
}

/*
 * Keeps one named list of messages that WPF views can bind to while messages are added from any
 * thread. The constructor registers a private lock for collection synchronization, and AddMessage
 * takes that same lock, so the binding engine and writers share it. Clearing the collection is
 * logged through its Reset notification.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;
using TelriRa.Common.Messages;
using log4net;


namespace TelriRa.AutomationPortal.Messages.Private.Services
{
    internal class MessageCategory : IMessageCategory
    {
        private string name;

        private ObservableCollection<IMessage> messages;

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }


        public ObservableCollection<IMessage> Messages
        {
            get
            {
                return this.messages;
            }
            private set
            {
                this.messages = value;
            }
        }

        /// <summary>
        /// Shared by AddMessage and the binding engine's synchronization, so additions and view
        /// reads take turns.
        /// </summary>
        private readonly object syncExpr = new object();


        public MessageCategory()
        {
            this.Name = string.Empty;
            this.Messages = new ObservableCollection<IMessage>();
            this.Messages.CollectionChanged += (b, e) =>
            {
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                {
                    LogManager.GetLogger(typeof(MessageCategory)).Info("Messages cleared");
                }
            };

            BindingOperations.EnableCollectionSynchronization(this.Messages, this.syncExpr);
        }

        public void AddMessage(DateTime timeStamp, string text, LogLevel logLevel)
        {
            lock (this.syncExpr)
            {
                // The category name is copied into each message as it is added, so renaming the
                // category later leaves earlier messages with the old name.
                this.Messages.Add(new Message() { Category = this.Name, Text = text, LogLevel = logLevel, TimeStamp = timeStamp });
            }
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}

namespace CommunicationServer.Protocols.Interfaces
{
    using System;
    using Events;
    /// <summary>
    ///     Transfer Server Service
    /// </summary>
    public interface ITransferServerService
    {
        /// <summary>
        /// Event. Has the same name and ObjectEventArgs type as ITransferObject.MessageReceiving,
        /// so one handler method can subscribe to both; it is separate from MessageReceived, which
        /// carries MessageEventArgs.
        /// </summary>
        event EventHandler<ObjectEventArgs> MessageReceiving;
        /// <summary>
        ///     Event. Invokes when a message is received
        /// </summary>
        event EventHandler<MessageEventArgs> MessageReceived;
        /// <summary>
        ///     Event. Invokes on error
        /// </summary>
        event EventHandler<ErrorEventArgs> Error;
        /// <summary>
        ///     Event. Invokes on connecting
        /// </summary>
        event EventHandler Connected;
        /// <summary>
        ///     Event. Invokes after disconnecting
        /// </summary>
        event EventHandler Disconnected;
        /// <summary>
        ///     Sends a message to all clients
        /// </summary>
        /// <param name="transferObject">an object to send</param>
        void SendMessage(ITransferObject transferObject);
    }
}

namespace CommunicationServer.Protocols.Interfaces
{
    using System;
    using System.IO;
    using System.Xml;
    using Events;

    /// <summary>
    ///     Transfer Object
    /// </summary>
    public interface ITransferObject
    {
        /// <summary>
        ///     Gets name
        /// </summary>
        string Name { get; }
        /// <summary>
        ///     Gets xml Document
        /// </summary>
        XmlDocument Xml { get; }
        /// <summary>
        ///     Gets Command Type
        /// </summary>
        string CommandType { get; }
        /// <summary>
        ///     Reads message from a binary reader
        /// </summary>
        /// <param name="reader">reader</param>
        void Receive(BinaryReader reader);
        /// <summary>
        ///     Writes message through binary writer
        /// </summary>
        /// <param name="writer">writer</param>
        void Send(BinaryWriter writer);
        /// <summary>
        ///     Invokes every time when the message is received/sent
        /// </summary>
        event EventHandler<ObjectEventArgs> MessageReceiving;
    }
}

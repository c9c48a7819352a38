namespace CommunicationServer.Protocols.Interfaces
{
    using System.IO;
    /// <summary>
    ///     Transfer Memory Stream File
    /// </summary>
    public interface ITransferMemoryStreamFile : ITransferObject
    {
        /// <summary>
        ///     Gets transfer File In Memory
        /// </summary>
        MemoryStream FileInMemory { get; }
    }
}

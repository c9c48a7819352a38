/*
 * Receives a file's body into a MemoryStream instead of onto disk and exposes it as FileInMemory.
 * Sending still reads the named file from disk through the base class.
 */
using System;
using System.IO;
using CommunicationServer.Protocols.Interfaces;

namespace CommunicationServer.Protocols
{
    public class TransferMemoryStreamFile : TransferFileBase, ITransferMemoryStreamFile
    {
        MemoryStream m_MemoryStream;

        /// <summary>
        /// An empty target path makes FilePath derive the directory from name.
        /// </summary>
        public TransferMemoryStreamFile(string name)
            : base(name, string.Empty)
        {
        }

        protected virtual MemoryStream FileInMemory
        {
            get { return m_MemoryStream; }
        }

        protected override MessageType MessageType
        {
            get { return MessageType.TransferMemoryStreamFile; }
        }

        protected override void Receive(BinaryReader reader)
        {
            base.Receive(reader);
            // Safe to set here because base.Receive creates the parser before any step that can
            // fail.
            m_CommandParser.ResponseType = CommandTypes.FileBackup;
        }

        protected override bool WriteFile(BinaryReader reader, long filelength, DateTime fileCreationTime, DateTime fileWriteTime)
        {
            m_MemoryStream = new MemoryStream();
            // Length already equals filelength after this, so success is judged by Position, which
            // only advances as bytes are copied; a stream that ends early yields false.
            m_MemoryStream.SetLength(filelength);
            CopyStream(reader.BaseStream, m_MemoryStream, filelength);
            return m_MemoryStream.Position == filelength;
        }

        MemoryStream ITransferMemoryStreamFile.FileInMemory
        {
            get { return FileInMemory; }
        }
    }
}

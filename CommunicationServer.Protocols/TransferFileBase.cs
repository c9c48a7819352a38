/*
 * Moves one file over a binary stream as a header followed by raw bytes. Send reads the file named
 * by m_Name from disk and writes the message type, file name, length, UTC last-write time, a zero
 * int, and the target path, then streams the body. Receive reads the same header, starting at the
 * name, and hands the body to the overridable WriteFile. It records success or failure on a fresh
 * CommandParser that the Xml property exposes. Subclasses choose the MessageType and where
 * received bytes go.
 */
using System;
using System.IO;
using System.Xml;
using CommunicationServer.Protocols.Interfaces;
using CommunicationServer.Protocols.Interfaces.Events;

namespace CommunicationServer.Protocols
{
    public abstract class TransferFileBase : ITransferObject
    {
        protected string m_Name;
        protected string m_Path;
        const int BLOCK_SIZE = 65536; // 64K
        /// <summary>
        /// One buffer per instance, reused by every CopyStream call on it.
        /// </summary>
        byte[] fileBuf = new byte[BLOCK_SIZE];
        protected CommandParser m_CommandParser;

        #region ctor ...
        public TransferFileBase(string name, string target)
        {
            m_Name = name;
            m_Path = target;
        }
        #endregion
        protected string FilePath
        {
            // An empty target falls back to the directory of m_Name, and the result is kept in
            // m_Path; for example, m_Name "C:\data\a.txt" gives "C:\data".
            get
            {
                if ((string.IsNullOrEmpty(m_Path) && !string.IsNullOrEmpty(m_Name)) || m_Path == "")
                    m_Path = Path.GetDirectoryName(m_Name);
                return m_Path;
            }
        }

        protected XmlDocument Xml 
        {
            // Null until Receive has run, because only Receive creates the parser.
            get { return m_CommandParser != null ? m_CommandParser.GetCommandDocument() : null; }
        }

        protected virtual void Receive(BinaryReader reader)
        {
            long streamlength = 0;
            DateTime creationDateTime;
            var utcCreationDateTime = DateTime.Now;

            // A new parser per call, so each receive reports only its own outcome.
            m_CommandParser = new CommandParser();
            m_CommandParser.CommandType = CommandTypes.Response;
            m_CommandParser.ResponseType = CommandTypes.FileTransfer;
            try
            {
                m_Name = reader.ReadString();
                FireMessageReceiving(new ObjectEventArgs("Received File " + m_Name));
                streamlength = reader.ReadInt64();
                creationDateTime = Convert.ToDateTime(reader.ReadString());
                utcCreationDateTime = creationDateTime.ToUniversalTime();
                // Reads the int that Send writes as 0; its value is ignored.
                reader.ReadInt32();
                m_Path = reader.ReadString();

                // WriteFile must consume exactly streamlength body bytes from the reader; its
                // result picks whether the name is reported as Success or as Error.
                if (WriteFile(reader, streamlength, utcCreationDateTime, utcCreationDateTime))
                {
                    m_CommandParser.Success = m_Name;
                }
                else
                {
                    m_CommandParser.Error = m_Name;
                }
            }
            catch (Exception)
            {
                m_CommandParser.Error = m_Name;
            }
        }

        protected virtual bool WriteFile(BinaryReader reader, long filelength, DateTime fileCreationTime, DateTime fileWriteTime)
        {
            // With this default, a receive always ends in Error unless a subclass overrides it.
            return false;
        }


        protected string GetFilePathAndName()
        {
            return Path.Combine(FilePath, m_Name);
        }

        protected virtual void Send(BinaryWriter writer)
        {
            long streamlength = 0;
            
            DateTime creationDateTime, utcCreationDateTime;
            // m_Name is the local path of the file being sent; the name written below is only its
            // file-name part.
            FileStream stream = File.Open(m_Name, FileMode.Open, FileAccess.Read);

            streamlength = stream.Length;
            // Receive starts reading at the file name, so this type value is not read there.
            writer.Write((int)MessageType);
            writer.Write(System.IO.Path.GetFileName(stream.Name));
            writer.Write(streamlength);
            creationDateTime = File.GetLastWriteTime(m_Name);
            utcCreationDateTime = creationDateTime.ToUniversalTime();
            writer.Write(utcCreationDateTime.ToString(Properties.strings.dateformatString));
            writer.Write(0);
            writer.Write(m_Path);

            try
            {
                // The body goes to the writer's underlying stream right after the header, with no
                // length prefix besides streamlength.
                CopyStream(stream, writer.BaseStream, streamlength);
            }
            finally
            {
                // Both run even if the copy throws: the file is released and buffered header bytes
                // are pushed out.
                stream.Close();
                writer.Flush();
            }
        }

        protected string Name
        {
            get { return new FileInfo(m_Name).Name; }
        }

        #region CopyStream 

        /// <summary>
        /// Copies up to filelength bytes in blocks of at most BLOCK_SIZE, stopping early when a
        /// read returns 0; a null output just consumes the input. For example, 150000 bytes go as
        /// 65536, 65536 and 18928.
        /// </summary>
        protected void CopyStream(Stream inStream, Stream outStrem, long filelength)
        {
            int length = 0;
            int count = 0;
            while (filelength > 0)
            {
                length = filelength >= BLOCK_SIZE ? BLOCK_SIZE : (int)filelength;
                count = inStream.Read(fileBuf, 0, length);
                if (count == 0)
                    break;
                if (outStrem != null)
                    outStrem.Write(fileBuf, 0, count);
                filelength -= count;
            }
        }
        #endregion

        protected abstract MessageType MessageType { get; }


        protected event EventHandler<ObjectEventArgs> m_MessageReceiving;
        protected event EventHandler<ObjectEventArgs > MessageReceiving
        {
            add { m_MessageReceiving += value; }
            remove { m_MessageReceiving -= value; }
        }

        public void FireMessageReceiving(ObjectEventArgs e)
        {
            if (m_MessageReceiving != null)
            {
                m_MessageReceiving(this, e);
            }
        }

        #region TransferObject Members

        void ITransferObject.Receive(BinaryReader reader)
        {
            Receive(reader);
        }

        void ITransferObject.Send(BinaryWriter writer)
        {
            Send(writer);
        }

        string ITransferObject.Name
        {
            get { return Name; }
        }

        XmlDocument ITransferObject.Xml
        {
            get { return Xml; }
        }

        string ITransferObject.CommandType
        {
            // File transfers report no command type.
            get { return string.Empty; }
        }

        event EventHandler<ObjectEventArgs > ITransferObject.MessageReceiving
        {
            add { MessageReceiving += value; }
            remove { MessageReceiving -= value; }
        }

        
        #endregion
    }
}

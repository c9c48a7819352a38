using System.IO;
using System.Xml;

namespace CommunicationServer.Protocols
{
	public abstract partial class InformationDocument
	{
		/// <summary>
		/// Reads a command frame (int64 length, then the XML document) and processes the command</summary>
		/// <param name="reader">Reader</param>
		protected void Receive(BinaryReader reader)
		{
			// The int32 message type before this was already read by ReceiveMessage, so the frame
			// continues with the int64 byte count of the XML.
			long commandLength = reader.ReadInt64();
			var commandStream = new MemoryStream();
			pm_TransferStream(reader.BaseStream, commandStream, commandLength);
			// Copying leaves the position at the end, so rewind before XmlDocument.Load parses the
			// bytes.
			commandStream.Position = 0;
			m_XmlDocument = new XmlDocument();
			m_XmlDocument.Load(commandStream);
			ProcessCommand();
		}
	}
}

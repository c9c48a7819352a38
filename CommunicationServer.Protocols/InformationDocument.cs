/*
 * Frames an XML message for a binary stream and creates empty message objects by type. A document
 * holds an XmlDocument and a MessageType. Send writes the type as a 4-byte int, then the
 * serialized XML length as an 8-byte long, then the XML bytes copied in chunks of up to 1024
 * bytes. The explicit ITransferObject members forward to the class's protected members.
 * MessageObjectFactory maps a received MessageType to a new blank instance and throws for any type
 * it does not list.
 */
using CommunicationServer.Protocols.Interfaces;
using CommunicationServer.Protocols.Interfaces.Events;
using System;
using System.IO;
using System.Xml;

namespace CommunicationServer.Protocols
{
	/// <summary>
	/// Received message which has never packed</summary>
	public abstract partial class InformationDocument : ITransferObject
	{
		protected XmlDocument m_XmlDocument;

		public InformationDocument(
			XmlDocument xmlDocument, MessageType messageType)
		{
			m_XmlDocument = xmlDocument;
			m_MessageType = messageType;
		}

		#region -- Fields --

		protected event EventHandler<ObjectEventArgs> m_MessageReceiving;
		const int MESSAGE_BUFFER_SIZE = 1024;
		/// <summary>
		/// Every chunk copy by this instance reuses this buffer, so each Send overwrites its
		/// contents.
		/// </summary>
		byte[] m_Buffer = new byte[MESSAGE_BUFFER_SIZE];
		/// <summary>
		/// Type of message</summary>
		private MessageType m_MessageType;

		#endregion

		#region -- Properties --

		protected virtual XmlDocument Document
		{
			get { return m_XmlDocument; }
		}
		protected virtual XmlElement RootElement
		{
			get { return m_XmlDocument.DocumentElement; }
		}
		protected virtual string CommandType
		{
			get
			{
				if (m_XmlDocument != null)
				{
					var element = m_XmlDocument.DocumentElement;
					if (element != null)
						return element.GetAttribute(HeaderParams.CommandType);
				}
				// An empty string, not null, is returned when there is no document or no root
				// element.
				return "";
			}
		}

		#endregion

		#region -- Methos --

		/// <summary>
		/// Transfer comman data via network</summary>
		/// <param name="writer">Writer</param>
		protected void Send(BinaryWriter writer)
		{
			long commandLength = 0;
			// Serializing into memory first gives the exact byte count, which the header must
			// carry before any payload bytes are written.
			var commandStream = new MemoryStream();
			// 命令先写入内存流
			m_XmlDocument.Save(commandStream);
			// 数据段长度
			commandLength = commandStream.Length;
			// 命令类型标识符
			writer.Write((int)m_MessageType);
			// 数据段长度
			writer.Write(commandLength);

			try
			{
				// Save leaves the position at the end of the stream, so without this rewind the
				// copy would read nothing.
				commandStream.Position = 0;
				// 发送数据
				pm_TransferStream(commandStream, writer.BaseStream, commandLength);
			}
			finally
			{
				commandStream.Close();
				// Flushing in finally pushes the already written header to the base stream even if
				// the copy throws.
				writer.Flush();
			}
		}

		/// <summary>
		/// Transfer stream</summary>
		/// <param name="inputStream">Transfer Source stream</param>
		/// <param name="outputStream">Transfer Destination stream</param>
		/// <param name="length">Transfer data length</param>
		private void pm_TransferStream(Stream inputStream, Stream outputStream, long length)
		{
			// 读取流并写入数据段
			int readBytesCount;
			int bytesToRead;
			while (length > 0)
			{
				// Each pass reads at most the buffer size. For example, a length of 2500 is read
				// as 1024, then 1024, then 452.
				bytesToRead = (MESSAGE_BUFFER_SIZE < length ? MESSAGE_BUFFER_SIZE : (int)length);
				// 读取要发送的数据
				readBytesCount = inputStream.Read(m_Buffer, 0, bytesToRead);
				// 发送数据
				outputStream.Write(m_Buffer, 0, readBytesCount);
				// 计算传输剩余数据长度
				length -= readBytesCount;
			}
		}

		protected virtual void ProcessCommand()
		{
		}

		#endregion

		#region -- Events --

		protected event EventHandler<ObjectEventArgs> MessageReceiving
		{
			add { m_MessageReceiving += value; }
			remove { m_MessageReceiving -= value; }
		}
		public void FireMessageReceiving(ObjectEventArgs e)
		{
			// Raising is skipped when no handler is attached, because invoking a null delegate
			// would throw.
			if (m_MessageReceiving != null)
				m_MessageReceiving(this, e);
		}

		#endregion

		#region -- ITransferObject --

		// ITransferObject.Receive(BinaryReader reader)
		void ITransferObject.Receive(BinaryReader reader)
		{
			this.Receive(reader);
		}

		// ITransferObject.Send(BinaryWriter writer)
		void ITransferObject.Send(BinaryWriter writer)
		{
			this.Send(writer);
		}

		// ITransferObject.Name
		string ITransferObject.Name
		{
			// Reading Name through the interface always throws.
			get { throw new Exception("Not implement yet"); }
		}

		// ITransferObject.Xml
		XmlDocument ITransferObject.Xml
		{
			get { return this.Document; }
		}

		// ITransferObject.CommandType
		string ITransferObject.CommandType
		{
			get { return this.CommandType; }
		}

		// ITransferObject.MessageReceiving
		event EventHandler<ObjectEventArgs> ITransferObject.MessageReceiving
		{
			add { MessageReceiving += value; }
			remove { MessageReceiving -= value; }
		}

		#endregion
	}

	class MessageObjectFactory
	{
		/// <summary>
		/// Create ITransferMessage object via message type
		/// </summary>
		/// <param name="messageType">Message type</param>
		public static ITransferObject Create(MessageType messageType)
		{
			// Each object is built with empty or null arguments, so its content is expected to be
			// filled in afterwards, for example by Receive.
			switch (messageType)
			{
				case MessageType.TransferFile:
					return new TransferFile(String.Empty, String.Empty);
				case MessageType.TransferMemoryStreamFile:
					return new TransferMemoryStreamFile(String.Empty);
				case MessageType.Command:
					return new Command(null);
				default:
					// The message reports the numeric value, so undefined enum values still show
					// what was read.
					throw new InvalidOperationException(string.Format("Invalid message type {0}", (int)messageType));
			}
		}
	}
}

using System;
using System.IO;
using CommunicationServer.Protocols.Interfaces;
using CommunicationServer.Protocols.Interfaces.Events;
using ErrorEventArgs = CommunicationServer.Protocols.Interfaces.Events.ErrorEventArgs;

namespace CommunicationServer.Protocols
{
	/// <summary>
	/// A base class for protocols. Abstract class.
	/// </summary>
	public abstract class MessageReceiverBase: ITransferServerService
	{
		/// <summary>
		/// Number of IOExceptions in a row that ReceiveMessage tolerates. Every message received in
		/// full resets the count.
		/// </summary>
		private const int m_MaximumRetry = 3;

		/// <summary>
		/// Event that fires when message is receiving.
		/// </summary>
		protected event EventHandler<ObjectEventArgs> m_MessageReceiving;
		/// <summary>
		/// Event that fires when message received.
		/// </summary>
		protected event EventHandler<MessageEventArgs> m_MessageReceived;
		/// <summary>
		/// Event that fires when error occurs.
		/// </summary>
		protected event EventHandler<ErrorEventArgs> m_Error;
		/// <summary>
		/// Event that fires when connection established.
		/// </summary>
		protected event EventHandler m_Connected;
		/// <summary>
		/// Event that fires when connection lost.
		/// </summary>
		protected event EventHandler m_Disconnected;

		/// <summary>
		/// The writer must be set through SetupBinaryWriter before SendMessage is used. The reader
		/// is rebuilt on every ReceiveMessage call.
		/// </summary>
		private BinaryWriter m_BinaryWriter;
		private BinaryReader m_BinaryReader;

		private bool m_IsDisconnecting;
		private bool m_Abort;

		public MessageReceiverBase()
		{
		}

		/// <summary>
		/// Disconnecting in progress flag.
		/// </summary>
		public bool Disconnecting
		{
			get { return m_IsDisconnecting; }
			set { m_IsDisconnecting = value; }
		}
		/// <summary>
		/// Abort connection.
		/// </summary>
		protected bool Abort
		{
			// Abort is checked only between frames, so setting it does not end a read that is
			// already blocked.
			get { return m_Abort; }
			set { m_Abort = value; }
		}

		/// <summary>
		/// Setup BinaryReader.
		/// </summary>
		/// <param name="stream">The stream.</param>
		private void SetupBinaryReader(Stream stream)
		{
			m_BinaryReader = new BinaryReader(stream);
		}

		/// <summary>
		/// Setup BinaryWriter.
		/// </summary>
		/// <param name="stream">The stream.</param>
		protected void SetupBinaryWriter(Stream stream)
		{
			m_BinaryWriter = new BinaryWriter(stream);
		}


		/// <summary>
		/// Fires Connected event.
		/// </summary>
		protected void FireConnected()
		{
			if (m_Connected != null)
				m_Connected(this, new EventArgs());
		}

		/// <summary>
		/// Fires Disconnected event.
		/// </summary>
		/// <param name="reason">Reason.</param>
		protected void FireDisconnected(string reason)
		{
			// The reason string is passed as the sender, so handlers must read the reason from the
			// sender argument.
			if (m_Disconnected != null)
				m_Disconnected(reason, new EventArgs());
		}

		/// <summary>
		/// Fires MessageReceiving event.
		/// </summary>
		/// <param name="e">The CommunicationServer.Protocols.Interfaces.Events.ObjectEventArgs instance containing the event data.</param>
		public void FireMessageReceiving(ObjectEventArgs e)
		{
			if (m_MessageReceiving != null)
				m_MessageReceiving(this, e);
		}

		/// <summary>
		/// Fires MessageReceived event.
		/// </summary>
		/// <param name="e">The CommunicationServer.Protocols.Interfaces.Events.MessageEventArgs instance containing the event data.</param>
		public void FireMessageReceived(MessageEventArgs e)
		{
			if (m_MessageReceived != null)
				m_MessageReceived(this, e);
		}

		/// <summary>
		/// Fires Error event.
		/// </summary>
		/// <param name="e">The CommunicationServer.Protocols.Interfaces.Events.ErrorEventArgs instance containing the event data.</param>
		protected void FireError(ErrorEventArgs e)
		{
			if (m_Error != null)
				m_Error(this, e);
		}

		/// <summary>
		/// Send message to client.
		/// </summary>
		/// <param name="transferObject">Message object.</param>
		protected void SendMessage(ITransferObject transferObject)
		{
			transferObject.Send(m_BinaryWriter);
		}

		/// <summary>
		/// Receives the message.
		/// </summary>
		/// <param name="networkStream">NetworkStream connection.</param>
		protected void ReceiveMessage(Stream networkStream)
		{
			SetupBinaryReader(networkStream);
			if (m_BinaryReader == null)
				throw new InvalidOperationException("BinaryReader must be not null");

			// variable to count attempts of recieveing
			int countReceiveAttempts = m_MaximumRetry;

			// loop until have some attempts
			while (!Abort && countReceiveAttempts > 0)
			{
				// One pass reads one frame: the int32 type here, then the object reads its own
				// length and body.
				try
				{
					// receiving and converting the data in one step
					ITransferObject convertedMessage =
						MessageObjectFactory.Create((MessageType)m_BinaryReader.ReadInt32());

					// The handler is attached only while Receive runs, so progress from this one
					// object is raised again as this receiver's MessageReceiving.
					convertedMessage.MessageReceiving += MessageReceivingHandler;
					convertedMessage.Receive(m_BinaryReader);
					convertedMessage.MessageReceiving -= MessageReceivingHandler;
					// MessageReceived fires only after the whole body has been read.
					FireMessageReceived(new MessageEventArgs(convertedMessage));

					// resetting the attempts count
					countReceiveAttempts = m_MaximumRetry;
				}
				catch (InvalidOperationException exc)
				{
					// Unknown message types and other non-IO errors are reported but use up no
					// attempt, so the loop goes on reading. Only Abort or three IOExceptions in a
					// row end it.
					FireError(new ErrorEventArgs(exc));
				}
				// communication problem
				catch (IOException exc)
				{
					// After the third IOException in a row the loop ends and the method returns.
					FireError(new ErrorEventArgs(exc));
					// decrementing the attempts count
					countReceiveAttempts--;
				}
				catch (Exception exc)
				{
					FireError(new ErrorEventArgs(exc));
				}
			} // end of while counting the attempts
		}

		private void MessageReceivingHandler(object sender, ObjectEventArgs e)
		{
			FireMessageReceiving(e);
		}

		/// <summary>
		/// Event that fires when message is receiving.
		/// </summary>
		protected event EventHandler<ObjectEventArgs> MessageReceiving
		{
			add { m_MessageReceiving += value; }
			remove { m_MessageReceiving -= value; }
		}

		/// <summary>
		/// Event that fires when message received.
		/// </summary>
		protected event EventHandler<MessageEventArgs> MessageReceived
		{
			add { m_MessageReceived += value; }
			remove { m_MessageReceived -= value; }
		}

		#region Implementation of ITransferServerService

		/// <summary>
		/// Event that fires when message is receiving.
		/// </summary>
		event EventHandler<ObjectEventArgs> ITransferServerService.MessageReceiving
		{
			// The interface events go through the protected accessors to the same backing fields
			// that the Fire methods raise.
			add { MessageReceiving += value; }
			remove { MessageReceiving -= value; }
		}

		/// <summary>
		/// Event that fires when message received.
		/// </summary>
		event EventHandler<MessageEventArgs> ITransferServerService.MessageReceived
		{
			add { MessageReceived += value; }
			remove { MessageReceived -= value; }
		}

		/// <summary>
		/// Event that fires when error occurs.
		/// </summary>
		event EventHandler<ErrorEventArgs> ITransferServerService.Error
		{
			add { m_Error += value; }
			remove { m_Error -= value; }
		}

		/// <summary>
		/// Event that fires when connection established.
		/// </summary>
		event EventHandler ITransferServerService.Connected
		{
			add { m_Connected += value; }
			remove { m_Connected -= value; }
		}

		/// <summary>
		/// Event that fires when connection lost.
		/// </summary>
		event EventHandler ITransferServerService.Disconnected
		{
			add { m_Disconnected += value; }
			remove { m_Disconnected -= value; }
		}

		/// <summary>
		/// Send message to server.
		/// </summary>
		/// <param name="transferObject">Message object.</param>
		void ITransferServerService.SendMessage(ITransferObject transferObject)
		{
			SendMessage(transferObject);
		}

		#endregion
	}
}

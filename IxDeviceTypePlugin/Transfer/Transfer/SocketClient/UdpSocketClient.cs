using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.Text;
using CommunicationServer.Protocols.Interfaces.Events;

namespace TelriRa.IxDeviceTypePlugin.Transfer.Transfer.SocketClient
{
	/// <summary>
	/// Implementation of the udp client abstraction layer.
	/// </summary>
	public class UdpSocketClient : IUdpClientService
	{
		#region Delegate & Events

		/// <summary>
		/// Handles the connected terminals reply event.
		/// </summary>
		private EventHandler connectedTerminalsReplyEventHandler;

		/// <summary>
		/// Event which is triggered when a connected terminals command is received.
		/// </summary>
		private event EventHandler ConnectedTerminalsReplyEvent
		{
			// Lock-free add: CompareExchange is retried until no other thread changed the list
			// between the read and the swap.
			add
			{
				EventHandler handler = this.connectedTerminalsReplyEventHandler;
				EventHandler @event;

				do
				{
					@event = handler;
					handler = Interlocked.CompareExchange(ref this.connectedTerminalsReplyEventHandler, (EventHandler)Delegate.Combine(@event, value), @event);
				} while (handler != @event);
			}
			// Same retry loop as add, removing instead.
			remove
			{
				EventHandler handler = this.connectedTerminalsReplyEventHandler;
				EventHandler @event;

				do
				{
					@event = handler;
					handler = Interlocked.CompareExchange(ref this.connectedTerminalsReplyEventHandler, (EventHandler)Delegate.Remove(@event, value), @event);
				} while (handler != @event);
			}
		}

		/// <summary>
		/// Handles the failed event.
		/// </summary>
		private ThreadExceptionEventHandler failedEventHandler;

		/// <summary>
		/// Event which is raised when the thread meets an exception.
		/// </summary>
		private event ThreadExceptionEventHandler FailedEvent
		{
			// Same lock-free pattern as the reply event.
			add
			{
				ThreadExceptionEventHandler handler = this.failedEventHandler;
				ThreadExceptionEventHandler @event;

				do
				{
					@event = handler;
					handler = Interlocked.CompareExchange(ref this.failedEventHandler, (ThreadExceptionEventHandler)Delegate.Combine(@event, value), @event);
				} while (handler != @event);
			}
			remove
			{
				ThreadExceptionEventHandler handler = this.failedEventHandler;
				ThreadExceptionEventHandler @event;

				do
				{
					@event = handler;
					handler = Interlocked.CompareExchange(ref this.failedEventHandler, (ThreadExceptionEventHandler)Delegate.Remove(@event, value), @event);
				} while (handler != @event);
			}
		}
		#endregion

		#region Variables & Constants

		/// <summary>
		/// String separator which is used during unicode project name broadcasting.
		/// </summary>
		public const string UnicodeSeparatorString = ";unicode;";

		/// <summary>
		/// Describes whether the thread should stop.
		/// </summary>
		private bool stopThread;

		/// <summary>
		/// Describes whether the thread should stop.
		/// </summary>
		protected virtual bool StopThread
		{
			get { return this.stopThread; }
			private set { this.stopThread = value; }
		}

		/// <summary>
		/// Port number to which we want to send broadcast commands to.
		/// </summary>
		private int sendPort = 9999;

		/// <summary>
		/// Client to perform the communication over the network.
		/// </summary>
		private UdpClient client;

		/// <summary>
		/// Thread to which a connected terminals are replayed to.
		/// </summary>
		private Thread connectedTerminalsReplyThread;

		/// <summary>
		/// Broadcast addresses of the active network interfaces.
		/// </summary>
		private List<string> activeBroadcastInterfaces;

		/// <summary>
		/// Describes if the network should be used for broadcasting commands.
		/// </summary>
		private readonly bool useBroadcast;

		/// <summary>
		/// Describes whether the client service is open.
		/// </summary>
		private bool isOpen;

		/// <summary>
		/// Describes whether the client service is open.
		/// </summary>
		protected virtual bool IsOpen
		{
			get { return this.isOpen; }
			private set { this.isOpen = value; }
		}

		#endregion

		#region Constructor, Destructor

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public UdpSocketClient(bool useBroadcast = true)
		{
			// Starts stopped and closed; only Open starts the receive thread.
			this.StopThread = true;
			this.IsOpen = false;
			this.useBroadcast = useBroadcast;

			// Interfaces are tracked only on major version 6 or later and only when broadcasting
			// is on. Otherwise activeBroadcastInterfaces stays null until an Open on such a system
			// fills it.
			if (IsOSNewerThanXp && useBroadcast)
			{
				this.UpdateBroadcastInterfaces();

				// NetworkChange events are static, so the subscription keeps this instance
				// reachable until it is removed.
				NetworkChange.NetworkAddressChanged += this.NetworkChangeAddressChanged;

				NetworkChange.NetworkAvailabilityChanged += this.NetworkChangeAvailabilityChanged;
			}
		}
		#endregion

		#region IUdpClient Members

		/// <summary>
		/// Port number to which we want to send broadcast commands to.
		/// </summary>
		public int SendPort
		{
			get { return this.sendPort; }
			set { this.sendPort = value; }
		}

		#endregion

		/// <summary>
		/// Receives a connected terminal reply broadcasting from the terminals.
		/// </summary>
		private void ReceiveConnectedTerminalsReply()
		{
			// Runs on the receive thread until StopThread is set or client is cleared.
			byte[] receiveBytes = null; 
			string receivedMessage;
			var indexOfUnicodeSeparator = 0;

			try
			{
				while (!this.StopThread && this.client != null)
				{
					// we exit here only if an exception is throws which was not caused by a closing the client via calling Close method
					// receives reply, this call blocks until an update is received or the client receive timeout is reached 
					IPEndPoint remoteEp = null;
					try
					{
						// A SocketException, which the socket closed by Close also throws, is
						// ignored, and the loop rechecks StopThread. Other exceptions leave the
						// loop.
						receiveBytes = this.client.Receive(ref remoteEp);
						receivedMessage = Encoding.UTF8.GetString(receiveBytes, 0, receiveBytes.Length);
						// The UTF-8 string is decoded only to find the separator. Its char index
						// equals the byte index only while everything before the separator is
						// ASCII.
						indexOfUnicodeSeparator = receivedMessage.IndexOf(UnicodeSeparatorString);
						if (indexOfUnicodeSeparator >= 0)
						{
							// Bytes up to and including the separator are ASCII; the rest is
							// UTF-16LE. Example: "X;unicode;" is 10 bytes, so the UTF-16 text
							// starts at byte 10.
							indexOfUnicodeSeparator += UnicodeSeparatorString.Length;
							receivedMessage = Encoding.ASCII.GetString(receiveBytes, 0, indexOfUnicodeSeparator);
							receivedMessage += Encoding.Unicode.GetString(receiveBytes, indexOfUnicodeSeparator, receiveBytes.Length - indexOfUnicodeSeparator);
						}
						
						// raises the event
						this.OnConnectedTerminalsReplyEvent(new ObjectEventArgs(receivedMessage)); 
					}
					catch (SocketException)
					{
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions while stopping come from the closed socket and are not reported.
				if (!this.StopThread)
				{
					// raises the event
					this.OnFailedEvent(ex);
				}
			}

			// Remove the event handler, if the thread has been stopped
			// we can be sure that we leave the OpenInternal method. Otherwise
			// this can happen earlier.
			if (IsOSNewerThanXp && this.useBroadcast)
			{
				// Unsubscribes here, after the loop has ended, because this thread outlives the
				// Open call that subscribed.
				NetworkChange.NetworkAddressChanged -= this.NetworkChangeAddressChanged;
				NetworkChange.NetworkAvailabilityChanged -= this.NetworkChangeAvailabilityChanged;
			}
		}

		/// <summary>
		/// Called when the <see cref="ConnectedTerminalsReplyEvent"/> is triggered.
		/// </summary>
		/// <param name="e"></param>
		private void OnConnectedTerminalsReplyEvent(ObjectEventArgs e)
		{
			// Runs on the receive thread, so handlers run there too.
			if (this.connectedTerminalsReplyEventHandler != null)
			{
				this.connectedTerminalsReplyEventHandler(this, e);
			}
		}

		/// <summary>
		/// Called when the <see cref="FailedEvent"/> is occured.
		/// </summary>
		/// <param name="e"></param>
		private void OnFailedEvent(Exception e)
		{
			if (this.failedEventHandler != null)
			{
				this.failedEventHandler(this, new ThreadExceptionEventArgs(e));
			}
		}

	    /// <summary>
	    /// NetworkChangeAvailabilityChanged
	    /// </summary>
	    /// <param name="sender"></param>
	    /// <param name="e"></param>
	    private void NetworkChangeAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
		{
			this.UpdateBroadcastInterfaces();
		}

		/// <summary>
		/// Raises when the network interface state changed.
		/// </summary>
		private void NetworkChangeAddressChanged(object sender, EventArgs e)
		{
			this.UpdateBroadcastInterfaces();
		}

		/// <summary>
		/// Updates active network interfaces for broadcasting a commands.
		/// </summary>
		private void UpdateBroadcastInterfaces()
		{
			// Serializes refreshes raised from NetworkChange threads. A new list is assigned
			// first, so after an error it keeps whatever was added before the error.
			lock (this)
			{
				try
				{
					this.activeBroadcastInterfaces = new List<string>();

					foreach (var ipAddress in this.BroadcastInterfaces)
					{
						this.activeBroadcastInterfaces.Add(ipAddress.ToString());
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Broadcasts the command to all active broadcast interfaces.
		/// </summary>
		/// <param name="command">Command to broadcast.</param>
		private void BroadcastCommand(byte[] command)
		{
			// Sends to every active broadcast address on SendPort. Unlike the addressed overload
			// it does not check IsOpen. Any error, including a null list or client, stops the
			// remaining sends silently.
			if (!this.useBroadcast)
			{
				return;
			}

			try
			{
				// create array of broadcast addresses for sending
				string[] broadcastIPv4 = this.activeBroadcastInterfaces.ToArray();

				// send commands to each broadcast address
				for (int i = 0; i < broadcastIPv4.Length; i++)
				{
					// create the end point
					var endPoint = new IPEndPoint(IPAddress.Parse(broadcastIPv4[i]), this.SendPort);
					// send command
					this.client.Send(command, command.Length, endPoint);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// IP broadcast address list
		/// </summary>
		private IEnumerable<IPAddress> BroadcastInterfaces
		{
			// One broadcast address per IPv4 unicast address of each usable interface. Two
			// interfaces on one subnet give the same address twice.
			get
			{
				var nics = NetworkInterface.GetAllNetworkInterfaces();
				var bca = new List<IPAddress>();

				for (var i = 0; i < nics.Length; i++)
				{
					var nic = nics[i];

					if (!IsValidInterface(nic)) // skip virtual, offline, etc
					{
						continue;
					}

					UnicastIPAddressInformationCollection addresses = nic.GetIPProperties().UnicastAddresses;

					foreach (var address in addresses)
					{
						var ba = ComputeBroadcastAddress(address.Address, address.IPv4Mask);

						if (ba != null) // could be null if not IPv4
						{
							bca.Add(ba);
						}
					}
				}

				return bca.ToArray();
			}
		}

		private static bool IsValidInterface(NetworkInterface nic)
		{
			if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
			{
				return false;
			}

			if (nic.OperationalStatus != OperationalStatus.Up)
			{
				return false;
			}

			if (nic.IsReceiveOnly)
			{
				return false;
			}

			if (!nic.Supports(NetworkInterfaceComponent.IPv4))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Each byte is the address byte OR the inverted mask byte. Mask bytes 255,255,255,0 keep
		/// the first three address bytes and set the last to 255.
		/// </summary>
		private static IPAddress ComputeBroadcastAddress(IPAddress address, IPAddress netmask)
		{
			if (address == null || netmask == null)
			{
				return null;
			}

			if (address.AddressFamily != AddressFamily.InterNetwork)
			{
				return null; // ipv6 no broadcast
			}

			try
			{
				byte[] ab = address.GetAddressBytes();
				byte[] bi = netmask.GetAddressBytes();

				byte[] bb = new byte[bi.GetLength(0)];

				for (int i = 0; i < bb.GetLength(0); i++)
				{
					bb[i] = (byte)((bi[i]^255) | ab[i]);
				}

				return new System.Net.IPAddress(bb);
			}
			catch
			{
				// Any failure yields null, and the address is skipped.
				return null;
			}
		}

		/// <summary>
		/// Checks whether os is newer than XP.
		/// </summary>
		private static bool IsOSNewerThanXp
		{
			get
			{
				// Windows Vista and later report major version 6 or higher.
				return Environment.OSVersion.Version.Major >= 6;
			}
		}

		/// <summary>
		/// Broadcasts the command to the defined address.
		/// </summary>
		/// <param name="command">Command to broadcast.</param>
		/// <param name="ipAddress">Address to which command is broadcasted.</param>
		private void BroadcastCommand(byte[] command, string ipAddress)
		{
			// Addressed sends need Open; before it they are dropped. ipAddress must be a literal
			// IP address, or Parse throws and nothing is sent.
			if (!this.IsOpen)
			{
				// we do not notify if the client is not opened
				return;
			}

			try
			{
				// create the end point
				var endPoint = new IPEndPoint(IPAddress.Parse(ipAddress), this.SendPort);

				// send command
				this.client.Send(command, command.Length, endPoint);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Broadcasts a request for the connected terminals.
		/// </summary>
		private void ReplyConnectedTerminals()
		{
			this.BroadcastCommand(Encoding.ASCII.GetBytes(Data.Constants.Udp.ConnectedTerminalsReplay));
		}

		/// <summary>
		/// Broadcasts the command.
		/// </summary>
		/// <param name="command">Command</param>
		private void BroadcastCommand(string command)
		{
			// Null or empty commands are ignored on the broadcast path.
			if (string.IsNullOrEmpty(command))
			{
				return;
			}

			this.BroadcastCommand(Encoding.ASCII.GetBytes(command));
		}

		/// <summary>
		/// Sends the command to the defined address.
		/// </summary>
		/// <param name="command">Command</param>
		/// <param name="ipAddress">Address to which command is broadcasted.</param>
		private void BroadcastCommand(string command, string ipAddress)
		{
			this.BroadcastCommand(Encoding.ASCII.GetBytes(command), ipAddress);
		}

		/// <summary>
		/// Sends a unicode project name via specified ip address.
		/// </summary>
		/// <param name="command">Command</param>
		/// <param name="unicode">Command's unicode extension if exists.</param>
		/// <param name="ipAddress">Address to which command is broadcasted.</param>
		private void BroadcastCommand(string command, string unicode, string ipAddress)
		{
			// Layout: the ASCII command and separator, then UTF-16LE text with no byte order mark.
			// Example: command "" and text "P" give the 9 separator bytes, then 0x50 0x00.
			byte[] ic = Encoding.Unicode.GetBytes(unicode);

			byte[] placeholder = Encoding.ASCII.GetBytes(command + UnicodeSeparatorString);
			
			byte[] message = new byte[placeholder.Length + ic.Length];
			
			Buffer.BlockCopy(placeholder, 0, message, 0, placeholder.Length);
			Buffer.BlockCopy(ic, 0, message, placeholder.Length, ic.Length);
			
			this.BroadcastCommand(message, ipAddress);
		}

		/// <summary>
		/// Opens the client.
		/// </summary>
		protected virtual void Open()
		{
			// Calling Open while already open does nothing.
			if (this.IsOpen)
			{
				return;
			}

			this.client = new UdpClient();

			// set the open flag to true
			this.IsOpen = true;

			this.client.EnableBroadcast = true;

			// Binds to any local address on an ephemeral port, so replies to the broadcasts come
			// back to this socket.
			this.client.Client.Bind(new IPEndPoint(IPAddress.Any, 0));

			// start watch thread
			this.StopThread = false;

			if (IsOSNewerThanXp && this.useBroadcast)
			{
				// Removing before adding keeps a reopen from subscribing the handlers twice.
				// Removing an absent handler does nothing.
				NetworkChange.NetworkAddressChanged -= this.NetworkChangeAddressChanged;
				NetworkChange.NetworkAvailabilityChanged -= this.NetworkChangeAvailabilityChanged;

				this.UpdateBroadcastInterfaces();

				NetworkChange.NetworkAddressChanged += this.NetworkChangeAddressChanged;
				NetworkChange.NetworkAvailabilityChanged += this.NetworkChangeAvailabilityChanged;
			}

			var threadStart = new ThreadStart(ReceiveConnectedTerminalsReply);
			// A background thread does not keep the process alive.
			this.connectedTerminalsReplyThread = new Thread(threadStart) { Name = "UDP Receive Connected Terminals Reply Thread", IsBackground = true };

			// start thread
			this.connectedTerminalsReplyThread.Start();
		}

		/// <summary>
		/// Closes the client.
		/// </summary>
		protected virtual void Close()
		{
			// tell the thread to exit
			this.StopThread = true;

			// Stop the revieiving of the udp packages
			if (this.client != null)
			{
				var client = this.client;
				// Closing the socket unblocks Receive on the receive thread.
				client.Close();

				this.client = null;
			}

			// Stop the thread.
			if (this.connectedTerminalsReplyThread != null && this.connectedTerminalsReplyThread != Thread.CurrentThread)
			{
				// Close may run on the receive thread itself from a handler, and joining there
				// would never return, hence the check above. Otherwise it waits up to 2 seconds
				// for the loop to see StopThread.
				if (!this.connectedTerminalsReplyThread.Join(TimeSpan.FromSeconds(2)))
				{
					this.connectedTerminalsReplyThread.Abort();
					this.connectedTerminalsReplyThread.Join();
				} 
				this.connectedTerminalsReplyThread = null;
			}

			// set the open flag to false
			this.IsOpen = false;
		}

		/// <summary>
		/// Sends a start communication server command to the defined ip address.
		/// </summary>
		/// <param name="ipAddress">Address to which command is broadcasted.</param>
		protected virtual void SendStartCommunicationServer(string ipAddress)
		{
			this.BroadcastCommand(Data.Constants.Udp.StartCommunicationServer, ipAddress);
		}

		/// <summary>
		/// Sends a stop communication server command to the defined ip address.
		/// </summary>
		/// <param name="ipAddress">Address to which command is broadcasted.</param>
		protected virtual void SendStopCommunicationServer(string ipAddress)
		{
			this.BroadcastCommand(Data.Constants.Udp.StopCommunicationServer, ipAddress);
		}

		/// <summary>
		/// Occurs when the thread meets an exception.
		/// </summary>
		protected virtual event ThreadExceptionEventHandler Failed
		{
			add
			{
				this.FailedEvent += value;
			}
			remove
			{
				this.FailedEvent -= value;
			}
		}

		/// <summary>
		/// Broadcasts a date and time to the defined ip address.
		/// </summary>
		/// <param name="ipAddress">Address to which command is broadcasted.</param>
		/// <param name="dateTime">DateTime to send.</param>
		protected virtual void SendDateTime(string ipAddress, DateTime dateTime)
		{
			// compose the command string
			string command = string.Format(Data.Constants.Udp.DateTime, dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);

			// send command
			this.BroadcastCommand(command, ipAddress);

			// Blocks the caller for 100 ms after every date/time send.
			Thread.Sleep(100);
		}

		#region IUdpClientService

		event EventHandler IUdpClientService.ConnectedTerminalReply
		{
			add { this.ConnectedTerminalsReplyEvent += value; }
			remove { this.ConnectedTerminalsReplyEvent -= value; }
		}

		void IUdpClientService.BroadcastCommand(string command)
		{
			this.BroadcastCommand(command);
		}

		void IUdpClientService.RequestConnectedTerminals()
		{
			this.ReplyConnectedTerminals();
		}

		void IUdpClientService.SendDateTime(string ipAddress, DateTime dateTime)
		{
			this.SendDateTime(ipAddress, dateTime);
		}

		void IUdpClientService.SendCloseProject(string ipAddress)
		{
			this.BroadcastCommand(Data.Constants.Udp.CloseProject, ipAddress);
		}

		void IUdpClientService.SendStartProject(string ipAddress, string path)
		{
			// Sent as ASCII, so path characters outside ASCII become '?'.
			string message = Data.Constants.Udp.StartProjectHotCommit;
			message += path;
			this.BroadcastCommand(message, ipAddress);
		}

		void IUdpClientService.SendStartProjectUnicode(string ipAddress, string path)
		{
			string message = Data.Constants.Udp.StartProject;

			message += path;
			// The empty command makes the message begin with the separator, followed by the whole
			// "StartProject;" text and path as UTF-16.
			this.BroadcastCommand(string.Empty, message, ipAddress);
		}

		void IUdpClientService.SendIsUnicodeProjectNameSupported(string ipAddress)
		{
			this.BroadcastCommand(Data.Constants.Udp.IsUnicodeNameSupported, ipAddress);
		}

		void IUdpClientService.SendRebootTerminal(string ipAddress, bool startProject)
		{
			this.BroadcastCommand(string.Format(Data.Constants.Udp.RebootTerminal, startProject), ipAddress);
		}

		void IUdpClientService.SendIMEFontFileName(string ipAddress, string fontFileName)
		{
			// A null name sends just "IMEFontFileName;".
			fontFileName = fontFileName ?? String.Empty;

			var message = Data.Constants.Udp.IMEFontFileName;
			message += fontFileName;
			this.BroadcastCommand(message, ipAddress);
		}

		void IUdpClientService.Open()
		{
			this.Open();
		}

		void IUdpClientService.Close()
		{
			this.Close();
		}

		void IUdpClientService.SendCommand(string command, string ipAddress)
		{
			this.BroadcastCommand(command, ipAddress);
		}

		bool IUdpClientService.IsOpen
		{
			get { return this.IsOpen; }
		}

		void IUdpClientService.SendStartCommunicationServer(string ipAddress)
		{
			this.SendStartCommunicationServer(ipAddress);
		}

		void IUdpClientService.SendStopCommunicationServer(string ipAddress)
		{
			this.SendStopCommunicationServer(ipAddress);
		}

		event ThreadExceptionEventHandler IUdpClientService.Failed
		{
			add { this.Failed += value; }
			remove { this.Failed -= value; }
		}
		#endregion
	}
}

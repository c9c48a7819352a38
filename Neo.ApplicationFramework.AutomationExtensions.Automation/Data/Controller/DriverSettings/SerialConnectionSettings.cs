/*
 * Serial connection settings holding a baud rate, port number and data bits, the System.IO.Ports
 * StopBits and Parity values, and a SerialPortType value.
 */
using System.IO.Ports;
using System.Runtime.Serialization;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Controller.DriverSettings
{
	[DataContract]
	public class SerialConnectionSettings : ConnectionSettings
	{
		/// <summary>
		/// This is the only constructor, so code must supply every serial value at once.
		/// IxControllerName from the base class is left unset.
		/// </summary>
		public SerialConnectionSettings(int baudRate, int port, int dataBits, StopBits stopBits, Parity parity, SerialPortType serialPortType)
		{
			BaudRate = baudRate;
			Port = port;
			DataBits = dataBits;
			StopBits = stopBits;
			Parity = parity;
			SerialPortType = serialPortType;
		}

		[DataMember]
		public int BaudRate { get; set; }

		[DataMember]
		public int Port { get; set; }

		[DataMember]
		public int DataBits { get; set; }

		[DataMember]
		public StopBits StopBits { get; set; }

		[DataMember]
		public Parity Parity { get; set; }

		[DataMember]
		public SerialPortType SerialPortType { get; set; }
	}
}

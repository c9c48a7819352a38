/*
 * Base contract for connection settings. The KnownType entries let the serializer handle the
 * serial and Ethernet subclasses wherever this base type is declared.
 */
using System.IO.Ports;
using System.Runtime.Serialization;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Controller.DriverSettings
{
	[DataContract]
	[KnownType(typeof(SerialConnectionSettings))]
	[KnownType(typeof(EthernetConnectionSettings))]
	public class ConnectionSettings
	{
		[DataMember]
		public string IxControllerName { get; set; }
	}
}

/*
 * Ethernet connection settings holding a list of stations and a protocol name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Controller.DriverSettings
{
	[DataContract]
	public class EthernetConnectionSettings : ConnectionSettings
	{
		/// <summary>
		/// Stores the given list itself, not a copy, and leaves ProtocolName unset.
		/// </summary>
		public EthernetConnectionSettings(List<Station> stations)
		{
			Stations = stations;
		}

		[DataMember]
		public List<Station> Stations { get; set; }

		[DataMember]
		public string ProtocolName { get; set; }
	}
}

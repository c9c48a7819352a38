/*
 * Pairs a station number with an IP address string, as listed in the Ethernet connection settings.
 */
using System.Runtime.Serialization;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Controller.DriverSettings
{
	[DataContract]
	public class Station
	{
		/// <summary>
		/// Leaves StationNumber at 0 and Ip null.
		/// </summary>
		public Station()
		{
		}

		public Station(int stationNumber, string ip)
		{
			StationNumber = stationNumber;
			Ip = ip;
		}

		[DataMember]
		public int StationNumber { get; set; }

		[DataMember]
		public string Ip { get; set; }
	}
}

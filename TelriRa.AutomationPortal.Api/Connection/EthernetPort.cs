/*
 * Holds Ethernet port settings in the base class's value store, keyed by property-name strings,
 * and derives the connector type from the configured port type.
 */
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using System;
using System.Xml.Serialization;


namespace TelriRa.AutomationPortal.Api.Connection
{
    [Serializable]
    public class EthernetPort : CommunicationPort
    {
        /// <summary>
        /// New ports start with a fixed address and station number, and the other settings are left
        /// to what the store holds.
        /// </summary>
        public EthernetPort()
        {
            IPAddress = "192.168.2.2";
            StationNumber = "0.0.0.1";
        }

        /// <summary>
        /// Each getter and setter pair must use the same key string, or values set here will not
        /// read back.
        /// </summary>
        public string IPAddress
        {
            get { return GetValue<string>("IPAddress"); }
            set { SetValue(value, "IPAddress"); }
        }

        public EthernetPortType EthernetPortType
        {
            get { return GetValue<EthernetPortType>("EthernetPortType"); }
            set { SetValue(value, "EthernetPortType"); }
        }

        public string SubnetMask
        {
            get { return GetValue<string>("SubnetMask"); }
            set { SetValue(value, "SubnetMask"); }
        }

        public string DefaultGateway
        {
            get { return GetValue<string>("DefaultGateway"); }
            set { SetValue(value, "DefaultGateway"); }
        }

        public string Dns1
        {
            get { return GetValue<string>("Dns1"); }
            set { SetValue(value, "Dns1"); }
        }

        public string Dns2
        {
            get { return GetValue<string>("Dns2"); }
            set { SetValue(value, "Dns2"); }
        }

        public bool Dhcp
        {
            get { return GetValue<bool>("Dhcp"); }
            set { SetValue(value, "Dhcp"); }
        }

        /// <summary>
        /// EtherCATIn maps to "EN3" and EtherCATOut maps to "EN3_OUT", while every other port type
        /// yields "EN".
        /// </summary>
        public override string ConnectorType
        {
            get
            {
                var mode = this.EthernetPortType;

                switch (mode)
                {
                    case (EthernetPortType.EtherCATIn):
                        return "EN3";
                    case (EthernetPortType.EtherCATOut):
                        return "EN3_OUT";
                    default:
                        return "EN";
                }
            }
        }
    }
}

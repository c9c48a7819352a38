/*
 * Wraps an EthernetPort for display in a property grid, with display names taken from ApiTexts
 * resources. Every property except PortName reads from and writes to the wrapped port directly, so
 * edits in the grid change the port itself. PortName is read-only.
 */
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.BoX2DeviceTypePlugin.PropertyGrid
{
    public class BoX2EthernetPortPropertyGridModel
    {
        /// <summary>
        /// The wrapped port, set once in the constructor; the model keeps no settings of its own.
        /// </summary>
        readonly EthernetPort m_EthernetPort;

        public BoX2EthernetPortPropertyGridModel(EthernetPort ethernetPort)
        {
            // Checked here so the properties can dereference the port without null checks.
            Assert.IsNotNull(ethernetPort, nameof(ethernetPort));
            m_EthernetPort = ethernetPort;
        }

        /// <summary>
        /// The attribute names a resource key by nameof and its resource class, and the grid label
        /// comes from that key; PortName has only a getter.
        /// </summary>
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_PortName), typeof(ApiTexts))]
        public string PortName => m_EthernetPort.PortName;

        /// <summary>
        /// Setting this passes straight to the port; the model does not check it against the
        /// address fields.
        /// </summary>
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_Dhcp), typeof(ApiTexts))]
        public bool Dhcp
        {
            get => m_EthernetPort.Dhcp;
            set => m_EthernetPort.Dhcp = value;
        }

        /// <summary>
        /// The text is passed through unchanged, with no format check made here.
        /// </summary>
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_IPAddress), typeof(ApiTexts))]
        public string IPAddress
        {
            get => m_EthernetPort.IPAddress;
            set => m_EthernetPort.IPAddress = value;
        }

        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_SubnetMask), typeof(ApiTexts))]
        public string SubnetMask
        {
            get => m_EthernetPort.SubnetMask;
            set => m_EthernetPort.SubnetMask = value;
        }

        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_DefaultGateway), typeof(ApiTexts))]
        public string DefaultGateway
        {
            get => m_EthernetPort.DefaultGateway;
            set => m_EthernetPort.DefaultGateway = value;
        }

        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_Dns1), typeof(ApiTexts))]
        public string Dns1
        {
            get => m_EthernetPort.Dns1;
            set => m_EthernetPort.Dns1 = value;
        }

        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_Dns2), typeof(ApiTexts))]
        public string Dns2
        {
            get => m_EthernetPort.Dns2;
            set => m_EthernetPort.Dns2 = value;
        }

        /// <summary>
        /// Held as a string, so it is passed through unparsed.
        /// </summary>
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_StationNumber), typeof(ApiTexts))]
        public string StationNumber
        {
            get => m_EthernetPort.StationNumber;
            set => m_EthernetPort.StationNumber = value;
        }

        /// <summary>
        /// Returns the same localized label for every port, whatever its name or address.
        /// </summary>
        public override string ToString()
        {
            return ApiTexts.EthernetPort;
        }
    }
}

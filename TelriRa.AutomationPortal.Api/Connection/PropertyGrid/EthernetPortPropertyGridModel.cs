using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.AutomationPortal.Api.Connection.PropertyGrid
{
    /// <summary>
    /// Model for an ethernet port.
    /// </summary>
    public class EthernetPortPropertyGridModel
    {
        #region Fields
        /// <summary>
        /// All edits go straight to this port instance.
        /// </summary>
        private readonly EthernetPort m_EthernetPort;
        #endregion

        #region Public methods
        #region Override
        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Every ethernet port shows the same fixed label in the grid collection, so the port
            // name is shown through PortName instead.
            return ApiTexts.EthernetPort;
        }
        #endregion 
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="EthernetPortPropertyGridModel"/> class.
        /// </summary>
        /// <param name="ethernetPort">Ethernet port.</param>
        public EthernetPortPropertyGridModel(EthernetPort ethernetPort)
        {
            // The getters and setters below dereference the port without further null checks.
            Assert.IsNotNull(ethernetPort, "ethernetPort");
            m_EthernetPort = ethernetPort;
        }
        #endregion

        #region Properties
        #region PortName

        /// <summary>
        /// Gets the name of the port.
        /// </summary>
        [DisplayNameResource("PropertyGrid_Property_PortName", typeof(ApiTexts))]
        public string PortName
        {
            get
            {
                // There is no setter, so the grid can show the port name but cannot edit it.
                return m_EthernetPort.PortName;
            }
        }
        #endregion

        #region IP address
        /// <summary>
        /// Gets or sets the ip address of the ethernet port
        /// </summary>
        [DisplayNameResource("PropertyGrid_Property_IPAddress", typeof(ApiTexts))]
        public string IPAddress
        {
            get
            {
                return m_EthernetPort.IPAddress;
            }

            set
            {
                // The value is passed through unvalidated, and any string is accepted as an IP
                // address at this level.
                m_EthernetPort.IPAddress = value;
            }

        }
        #endregion

        #region StationNumber
        /// <summary>
        /// Gets or sets the station number.
        /// </summary>
        [DisplayNameResource("PropertyGrid_Property_StationNumber",typeof(ApiTexts))]
        public string StationNumber
        {
            get
            {
                return m_EthernetPort.StationNumber;
            }

            set
            {
                    // The station number is held as a string, so the grid does no numeric check
                    // here.
                    m_EthernetPort.StationNumber = value;
            }
        }
        #endregion
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.IO.Ports;
using TelriRa.AutomationPortal.Api.Connection.Protocols;

namespace TelriRa.AutomationPortal.Api.Connection
{
    /// <summary>
    /// This class holds the information of a serial port that can be used for connections.
    /// </summary>
    [Serializable]
    public class SerialPort : CommunicationPort
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SerialPort"/> class.
        /// </summary>
        public SerialPort()
        {
            // PortTypes starts as an empty list rather than null, and StationNumber starts as "0"
            // for new ports.
            PortTypes = new List<SerialPortType>();
            StationNumber = "0";
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the baud rate.
        /// </summary>
        /// <value>
        /// The baud rate.
        /// </value>
        public int? BaudRate
        {
            get
            {
                // These settings are nullable so a port can leave them unset, unlike the
                // non-nullable values on SerialConnectionObject.
                return GetValue<int?>("BaudRate");
            }

            set
            {
                // Unlike SerialConnectionObject, changing a port setting here never calls
                // SetBuildNeeded.
                SetValue(value, "BaudRate");
            }
        }

        /// <summary>
        /// Gets or sets the parity.
        /// </summary>
        /// <value>
        /// The parity.
        /// </value>
        public Parity? Parity
        {
            get
            {
                return GetValue<Parity?>("Parity");
            }

            set
            {
                SetValue(value, "Parity");
            }
        }

        /// <summary>
        /// Gets or sets the data bits.
        /// </summary>
        /// <value>
        /// The data bits.
        /// </value>
        public short? DataBits
        {
            get
            {
                return GetValue<short?>("DataBits");
            }

            set
            {
                SetValue(value, "DataBits");
            }
        }

        /// <summary>
        /// Gets or sets the stop bits.
        /// </summary>
        /// <value>
        /// The stop bits.
        /// </value>
        public StopBits? StopBits
        {
            get
            {
                return GetValue<StopBits?>("StopBits");
            }

            set
            {
                SetValue(value, "StopBits");
            }
        }

        /// <summary>
        /// Gets or sets the port types.
        /// </summary>
        /// <value>
        /// The port types.
        /// </value>
        public List<SerialPortType> PortTypes
        {
            get
            {
                return GetValue<List<SerialPortType>>("PortTypes");
            }

            set
            {
                // The setter accepts null, and that replaces the empty list made by the
                // constructor.
                SetValue(value, "PortTypes");
            }
        }

        /// <inheritdoc cref="CommunicationPort.ConnectorType"/>
        public override string ConnectorType
        {
            get
            {
                // This is a fixed identifier string, and it is the same for every serial port.
                return "Serial_Port";
            }
        }

        #endregion
    }
}

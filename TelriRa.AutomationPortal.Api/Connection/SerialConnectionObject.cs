using System;
using System.IO.Ports;
using TelriRa.AutomationPortal.Api.Connection.Protocols;

namespace TelriRa.AutomationPortal.Api.Connection
{
    /// <summary>
    /// A serial connection object
    /// </summary>
    [Serializable]
    public class SerialConnectionObject : ConnectionObject
    {
        #region Constructor(s)
        /// <summary>
        /// Constructor to allow us to create a serial connection outside of the serialisation constructor
        /// </summary>
        protected SerialConnectionObject() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialConnectionObject"/> class.
        /// </summary>
        /// <param name="source"> The source connected object.</param>
        /// <param name="destination"> The destination connected object.</param>
        public SerialConnectionObject(ConnectedObject source, ConnectedObject destination)
            : base(source, destination) { }
        #endregion

        /// <summary>
        /// Gets or sets the baud rate.
        /// Hidden in gui.
        /// </summary>
        /// <value>
        /// The baud rate.
        /// </value>
        public int BaudRate
        {
            get
            {
                // The key must match the one used in the setter exactly, since values are looked
                // up by this string.
                return GetValue<int>("BaudRate");
            }

            set
            {
                // A rebuild is flagged only when SetValue returns true, so assigning an unchanged
                // value leaves the build state alone.
                if (SetValue(value, "BaudRate"))
                {
                    SetBuildNeeded();
                }
            }
        }

        /// <summary>
        /// Gets or sets the parity.
        /// Hidden in gui.
        /// </summary>
        /// <value>
        /// The parity.
        /// </value>
        public Parity Parity
        {
            get
            {
                return GetValue<Parity>("Parity");
            }

            set
            {
                if (SetValue(value, "Parity"))
                {
                    SetBuildNeeded();
                }
            }
        }

        /// <summary>
        /// Gets or sets the data bits.
        /// Hidden in gui.
        /// </summary>
        /// <value>
        /// The data bits.
        /// </value>
        public short DataBits
        {
            get
            {
                // DataBits is a short here but nullable on SerialPort, so converting between them
                // needs a value.
                return GetValue<short>("DataBits");
            }

            set
            {
                if (SetValue(value, "DataBits"))
                {
                    SetBuildNeeded();
                }
            }
        }

        /// <summary>
        /// Gets or sets the stop bits.
        /// Hidden in gui.
        /// </summary>
        /// <value>
        /// The stop bits.
        /// </value>
        public StopBits StopBits
        {
            get
            {
                return GetValue<StopBits>("StopBits");
            }

            set
            {
                if (SetValue(value, "StopBits"))
                {
                    SetBuildNeeded();
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the port.
        /// Hidden in gui.
        /// </summary>
        /// <value>
        /// The type of the port.
        /// </value>
        public SerialPortType SerialPortType
        {
            get
            {
                return GetValue<SerialPortType>("SerialPortType");
            }

            set
            {
                // The port type is part of the build input like the other serial settings, so a
                // change marks a build as needed.
                if (SetValue(value, "SerialPortType"))
                {
                    SetBuildNeeded();
                }
            }
        }
    }
}

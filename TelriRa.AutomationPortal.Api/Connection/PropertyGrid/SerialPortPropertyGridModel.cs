using System;
using System.ComponentModel;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.AutomationPortal.Api.Connection.PropertyGrid
{
    /// <summary>
    /// Model for a serial port.
    /// </summary>
    public class SerialPortPropertyGridModel
    {
        #region Fields
        /// <summary>
        /// The station number is edited directly on this port instance.
        /// </summary>
        private readonly SerialPort m_SerialPort;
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
            // Every serial port shows the same fixed label in the grid collection, so the port
            // name is shown through PortName instead.
            return ApiTexts.SerialPort;
        }
        #endregion 
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SerialPortPropertyGridModel"/> class.
        /// </summary>
        /// <param name="serialPort">Serial port.</param>
        public SerialPortPropertyGridModel(SerialPort serialPort)
        {
            // The getters and setter below dereference the port without further null checks.
            Assert.IsNotNull(serialPort, "serialPort");
            m_SerialPort = serialPort;
        }
        #endregion

        #region Properties
        #region PortName

        /// <summary>
        /// Gets the name of the port.
        /// </summary>
        [ReadOnly(true)]
        [DisplayNameResource("PropertyGrid_Property_PortName", typeof(ApiTexts))]
        public string PortName
        {
            get
            {
                // This is read-only twice over: there is no setter, and ReadOnly(true) tells the
                // grid not to offer editing.
                return m_SerialPort.PortName;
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
                return m_SerialPort.StationNumber;
            }

            set
            {
                    // The value is passed through unvalidated, and SerialPort defaults it to "0".
                    m_SerialPort.StationNumber = value;
            }
        }
        #endregion
        #endregion
    }
}

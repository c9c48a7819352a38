using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO.Ports;

using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.PropertyGrid;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;
using TelriRa.SoftControlDeviceTypePlugin.Api;

namespace TelriRa.SoftControlDeviceTypePlugin.PropertyGrid
{
    /// <summary>
    /// Exported through MEF for SoftControlSerialConnectionObject. Every property passes straight
    /// through to the model without validation, so the model alone decides which values are
    /// accepted.
    /// </summary>
    [Export(typeof(IPropertyGridModel))]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Instantiated through MEF.")]
    internal class SoftControlSerialConnectionPropertyGridModel : PropertyGridModel<SoftControlSerialConnectionObject>
    {
        /// <summary>
        ///     Gets or sets the serial connection type.
        /// </summary>
        /// <value>
        ///     The serial connection type.
        /// </value>
        [CategoryResource("PropertyGrid_Category_SerialConnectionSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_Owner", typeof(ApiTexts))]
        public SoftControlSerialConnectionType SoftControlSerialConnectionType
        {
            // Labelled with the same Owner text resource that the Ethernet connection model uses
            // for its connection type.
            get { return Model.SoftControlSerialConnectionType; }
            set { Model.SoftControlSerialConnectionType = value; }
        }

        /// <summary>
        ///     The baud rate of the port, expressed as bits per second.
        /// </summary>
        [CategoryResource("PropertyGrid_Category_SerialConnectionSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_BaudRate", typeof(ApiTexts))]
        public int BaudRate
        {
            // Not checked against any list of standard rates. The value goes to the model
            // unchanged.
            get { return Model.BaudRate; }
            set { Model.BaudRate = value; }
        }

        /// <summary>
        ///     One of the Parity values, indicating the parity-checking protocol.
        /// </summary>
        [CategoryResource("PropertyGrid_Category_SerialConnectionSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_Parity", typeof(ApiTexts))]
        public Parity Parity
        {
            // Parity and StopBits use the System.IO.Ports enums, so the grid offers exactly the
            // members those enums define.
            get { return Model.Parity; }
            set { Model.Parity = value; }
        }

        /// <summary>
        ///     Gets or sets the type of the serial port.
        /// </summary>
        /// <value>
        ///     The type of the serial port.
        /// </value>
        [CategoryResource("PropertyGrid_Category_SerialConnectionSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_PortType", typeof(ApiTexts))]
        public SerialPortType SerialPortType
        {
            get { return Model.SerialPortType; }
            set { Model.SerialPortType = value; }
        }

        /// <summary>
        ///     One of the StopBits values indicating the number of stop bits used.
        /// </summary>
        [CategoryResource("PropertyGrid_Category_SerialConnectionSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_StopBits", typeof(ApiTexts))]
        public StopBits StopBits
        {
            get { return Model.StopBits; }
            set { Model.StopBits = value; }
        }

        /// <summary>
        ///     The number of data bits per byte, used for serial communication over the particular port.
        /// </summary>
        [CategoryResource("PropertyGrid_Category_SerialConnectionSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_DataBits", typeof(ApiTexts))]
        public short DataBits
        {
            // The value is stored as a short and is not range checked here.
            get { return Model.DataBits; }
            set { Model.DataBits = value; }
        }
    }
}

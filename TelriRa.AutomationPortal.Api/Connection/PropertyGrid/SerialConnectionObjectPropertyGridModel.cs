/*
 * Wraps a SerialConnectionObject for a property grid by forwarding five serial line settings to
 * the wrapped model. Every property is marked Browsable(false), so the grid hides them, but code
 * can still read and write them through this wrapper. Each setter calls the model's setter, which
 * calls SetBuildNeeded only when SetValue returns true.
 */
using System.IO.Ports;
using System.ComponentModel;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.PropertyGrid;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;

namespace TelriRa.AutomationPortal.Api.Connection.PropertyGrid
{
    /// <summary>
    /// This class is the wrapper for using <see cref="SerialConnectionObject"/> with a PropertyGrid.
    /// </summary>
    [Export(typeof(IPropertyGridModel))]
    public class SerialConnectionObjectPropertyGridModel : PropertyGridModel<SerialConnectionObject>
    {
        #region Baud rate
        /// <summary>
        /// Gets or sets the baud rate.
        /// </summary>
        [Browsable(false)]
        [CategoryResource("PropertyGrid_Category_SerialConnectionSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_BaudRate", typeof(ApiTexts))]
        public int BaudRate
        {
            get
            {
                // The value is read from the model's value store under the key "BaudRate".
                return Model.BaudRate;
            }

            set
            {
                // Writing here can flag the connection as needing a build, since the model's
                // setter calls SetBuildNeeded when SetValue returns true.
                Model.BaudRate = value;
            }
        }
        #endregion

        #region Parity
        /// <summary>
        /// Gets or sets the parity.
        /// </summary>
        [Browsable(false)]
        [CategoryResource("PropertyGrid_Category_SerialConnectionSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_Parity", typeof(ApiTexts))]
        public Parity Parity
        {
            get
            {
                // Uses the Parity enum from System.IO.Ports, the same type that the model stores.
                return Model.Parity;
            }

            set
            {
                // The value passes through unchanged, so any Parity value, including undefined
                // numeric ones, reaches the model.
                Model.Parity = value;
            }
        }
        #endregion

        #region SerialPortType
        /// <summary>
        /// Gets or sets the type of the port.
        /// </summary>
        [Browsable(false)]
        [CategoryResource("PropertyGrid_Category_SerialConnectionSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_PortType", typeof(ApiTexts))]
        public SerialPortType SerialPortType
        {
            get
            {
                // SerialPortType is a single value here, while a SerialPort holds a list of
                // supported types.
                return Model.SerialPortType;
            }

            set
            {
                // The value is forwarded as is; nothing here checks it against the port's
                // supported types.
                Model.SerialPortType = value;
            }
        }
        #endregion

        #region Stop bits
        /// <summary>
        /// Gets or sets the stop bits.
        /// </summary>
        [Browsable(false)]
        [CategoryResource("PropertyGrid_Category_SerialConnectionSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_StopBits", typeof(ApiTexts))]
        public StopBits StopBits
        {
            get
            {
                // Uses the StopBits enum from System.IO.Ports, unlike the nullable value on
                // SerialPort.
                return Model.StopBits;
            }

            set
            {
                // The value is forwarded without a range check.
                Model.StopBits = value;
            }
        }
        #endregion

        #region Data bits
        /// <summary>
        /// Gets or sets the data bits.
        /// </summary>
        [Browsable(false)]
        [CategoryResource("PropertyGrid_Category_SerialConnectionSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_DataBits", typeof(ApiTexts))]
        public short DataBits
        {
            get
            {
                // DataBits is a short here, matching the model; SerialPort uses a nullable short.
                return Model.DataBits;
            }

            set
            {
                // No range is enforced here; any short reaches the model's setter.
                Model.DataBits = value;
            }
        }
        #endregion
    }
}

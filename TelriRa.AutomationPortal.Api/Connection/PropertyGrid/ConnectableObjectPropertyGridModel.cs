/*
 * Exposes a device's name and its usable ports to a property grid. SetModel must run first: it
 * stores the model through the base class and then rebuilds both port lists from the device. Each
 * list item wraps the live port object, so edits made in the grid change the port itself. Serial
 * ports are listed when enabled; Ethernet ports only when enabled and of type Unset.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.PropertyGrid;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;

namespace TelriRa.AutomationPortal.Api.Connection.PropertyGrid
{
    /// <summary>
    /// This class is a wrapper for using DevicePortalObject with a PropertyGrid
    /// </summary>
    [Export(typeof(IPropertyGridModel))]
    internal class ConnectableObjectPropertyGridModel : PropertyGridModel<ConnectableDevicePortalObject>
    {
        #region Description
        /// <summary>
        /// Gets or sets the name of the object.
        /// </summary>
        [CategoryResource("PropertyGrid_Category_Identification", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_Name", typeof(ApiTexts))]
        public string Name
        {
            get
            {
                // Reads and writes go straight to the model that base.SetModel stored, so SetModel
                // must have been called first.
                return Model.Name;
            }

            set
            {
                Model.Name = value;
            }
        }
        #endregion

        #region Serial ports
        /// <summary>
        /// Gets the serial ports collection.
        /// </summary>
        [ReadOnly(true)]
        [CategoryResource("PropertyGrid_Category_PortSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_SerialPorts", typeof(ApiTexts))]
        public List<SerialPortPropertyGridModel> SerialPorts { get; private set; }
        #endregion

        #region Ethernet ports
        /// <summary>
        /// Gets the ethernet ports collection.
        /// </summary>
        [ReadOnly(true)]
        [CategoryResource("PropertyGrid_Category_PortSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_EthernetPorts", typeof(ApiTexts))]
        public List<EthernetPortPropertyGridModel> EthernetPorts { get; private set; }
        #endregion

        #region Methods
        #region SetModel
        /// <summary>
        /// Sets the model.
        /// </summary>
        /// <param name="portalObject">Instance of device portal object.</param>
        /// <exception cref="System.ArgumentNullException">portalObject</exception>
        public override void SetModel(IPortalObject portalObject)
        {
            // The null check comes before the base call, so a null never reaches it.
            if (portalObject == null)
            {
                throw new System.ArgumentNullException("portalObject");
            }

            // The base call comes first so that Model is set before the cast and list building use
            // the object.
            base.SetModel(portalObject);
            // The object is cast to DevicePortalObject, not the wrapped generic type, and a
            // non-device object throws InvalidCastException.
            var devicePortalObject = (DevicePortalObject)portalObject;

            // Each call replaces the previous lists with new wrappers, so a list fetched earlier
            // stops tracking the current model.
            SerialPorts = new List<SerialPortPropertyGridModel>(from serialPort in devicePortalObject.SerialPorts
                                                                where serialPort.Enabled
                                                                select new SerialPortPropertyGridModel(serialPort));

            // Ethernet ports with any type other than Unset are left out even when enabled.
            EthernetPorts = new List<EthernetPortPropertyGridModel>(from ethernetPort in devicePortalObject.EthernetPorts
                                                                    where ethernetPort.Enabled && ethernetPort.EthernetPortType == EthernetPortType.Unset
                                                                    select new EthernetPortPropertyGridModel(ethernetPort));
        }
        #endregion
        #endregion
    }
}

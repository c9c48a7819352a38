/*
 * Exposes a CoDeSys controller object to the portal property grid. Name reads and writes the model
 * directly, and the project path and power values are read-only views of it. SetModel must run
 * before the port lists are read, since it creates them. Each call rebuilds SerialPorts from every
 * serial port, and EthernetPorts from only the enabled configuration ports, wrapping each in its
 * own grid model.
 */
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Connection.PropertyGrid;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.PropertyGrid;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;

namespace TelriRa.CoDeSysDeviceTypePlugin.PropertyGrid
{
    [Export(typeof(IPropertyGridModel))]
    class CoDeSysControllerPropertyGridModel : PropertyGridModel<CoDeSysControllerObject>
    {
        [CategoryResource("PropertyGrid_Category_Identification", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_Name", typeof(ApiTexts))]
        public string Name
        {
            get => Model.Name;
            set => Model.Name = value;
        }

        [CategoryResource("PropertyGrid_Category_Identification", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_ProjectPath", typeof(ApiTexts))]
        public string ProjectPath => Model.FilePath;

        [ReadOnly(true)]
        [CategoryResource("PropertyGrid_Category_Power", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_TotalCurrent", typeof(ApiTexts))]
        public int PowerConsumption => Model.PowerConsumption;

        [ReadOnly(true)]
        [CategoryResource("PropertyGrid_Category_Power", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_MaxCurrent", typeof(ApiTexts))]
        public int MaxPower => Model.AvailablePower;

        [ReadOnly(true)]
        [CategoryResource("PropertyGrid_Category_PortSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_SerialPorts", typeof(ApiTexts))]
        public List<SerialPortPropertyGridModel> SerialPorts { get; private set; }

        [ReadOnly(true)]
        [CategoryResource("PropertyGrid_Category_PortSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_EthernetPorts", typeof(ApiTexts))]
        public List<EthernetPortPropertyGridModel> EthernetPorts { get; private set; }

        public override void SetModel(IPortalObject portalObject)
        {
            if (portalObject is null)
            {
                // A null object is rejected before base.SetModel runs, so Model is never set to
                // null here.
                throw new ArgumentNullException("portalObject");
            }

            base.SetModel(portalObject);
            // The cast result is discarded. It only makes SetModel throw InvalidCastException when
            // the object's device is not a CoDeSysControllerDevice; a null device passes.
            _ = (CoDeSysControllerDevice)portalObject.Device;
            // Model must also be a DevicePortalObject, or this cast throws. The lists are
            // snapshots taken now, so ports added to the model later do not show until SetModel
            // runs again.
            SerialPorts = new(((DevicePortalObject)Model).SerialPorts.Select((SerialPort serialPort) => new SerialPortPropertyGridModel(serialPort)));
            // Disabled Ethernet ports, and ports of any type other than ConfigurationPort, are
            // left out of the grid.
            EthernetPorts = new(((DevicePortalObject)Model).EthernetPorts.Where((EthernetPort ethernetPort) => ethernetPort.Enabled && ethernetPort.EthernetPortType == EthernetPortType.ConfigurationPort).Select((EthernetPort ethernetPort) => new EthernetPortPropertyGridModel(ethernetPort)));
        }
    }
}

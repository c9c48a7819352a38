/*
 * Exposes a BCSTools controller object to the property grid through an MEF export. Name edits pass
 * straight through to the underlying PortalObject, while ProjectPath and the port lists are
 * read-only. SetModel must run before the port lists are read: it stores the model, then builds
 * one grid model per serial port and per Ethernet port of the object's device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.PropertyGrid;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.PropertyGrid;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;

namespace TelriRa.BcsToolsDeviceTypePlugin.PropertyGrid
{
    [Export(typeof(IPropertyGridModel))]
    internal class BcsToolsControllerPropertyGridModel : PropertyGridModel<BcsToolsControllerObject>
    {
        [CategoryResource("PropertyGrid_Category_Identification", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_Name", typeof(ApiTexts))]
        public string Name
        {
            // Model is cast to PortalObject for both get and set, so the grid shows the object's
            // own name and edits change it directly.
            get => ((PortalObject) base.Model).Name;
            set => ((PortalObject) base.Model).Name = value;
        }

        [CategoryResource("PropertyGrid_Category_Identification", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_ProjectPath", typeof(ApiTexts))]
        public string ProjectPath => base.Model.FilePath;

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
            // Null is rejected before the base class stores anything.
            if (portalObject == null)
            {
                throw new ArgumentNullException(nameof(portalObject));
            }

            base.SetModel(portalObject);

            // Any device that is not a BcsToolsControllerDevice makes this cast throw
            // InvalidCastException, after base.SetModel has already run.
            var device = (BcsToolsControllerDevice) portalObject.Device;

            // Fetch all serial and ethernet ports.
            SerialPorts = new List<SerialPortPropertyGridModel>(from serialPort in device.CommunicationPorts.OfType<SerialPort>()
                                                                select new SerialPortPropertyGridModel(serialPort));

            EthernetPorts = new List<EthernetPortPropertyGridModel>(from ethernetPort in device.CommunicationPorts.OfType<EthernetPort>()
                                                                    select new EthernetPortPropertyGridModel(ethernetPort));
        }
    }
}

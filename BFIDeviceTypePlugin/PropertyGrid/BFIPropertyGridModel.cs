/*
 * Property grid model for a BFIObject, exported as an IPropertyGridModel. SetModel must run first:
 * it stores the portal object and builds the serial and Ethernet port view models, and Properties
 * later refills the Ethernet list it creates. Each read of Properties puts a warning row ahead of
 * the base rows when no enabled Master or Slave Ethernet port exists. It also rebuilds the
 * Ethernet port list from all enabled ports. A changed property triggers a grid refresh unless it
 * is EtherCATSlaveCount.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.PropertyGrid;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.PropertyGrid;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;
using TelriRa.CoDeSysDeviceTypePlugin.Api;

namespace BFIDeviceTypePlugin.PropertyGrid
{
    [Export(typeof(IPropertyGridModel))]
    internal class BFIPropertyGridModel : PropertyGridModel<BFIObject>
    {
        [CategoryResource("PropertyGrid_Category_Identification", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_Name", typeof(ApiTexts))]
        public string Name
        {
            get => Model.Name;
            set => Model.Name = value;
        }

        /// <summary>
        /// Reading this getter also rebuilds EthernetPorts through GetAdditionalProperties, so the
        /// list changes whenever the grid asks for properties.
        /// </summary>
        [Browsable(false)]
        public override List<Property> Properties
        {
            get
            {
                var device = (BFIDevice)Model.Device;

                var additionalProperties = GetAdditionalProperties(device);

                return additionalProperties.Concat(base.Properties).ToList();
            }
        }

        [ReadOnly(true)]
        [CategoryResource("PropertyGrid_Category_PortSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_SerialPorts", typeof(ApiTexts))]
        public List<SerialPortPropertyGridModel> SerialPorts { get; private set; }

        [ReadOnly(true)]
        [CategoryResource("PropertyGrid_Category_PortSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_EthernetPorts", typeof(ApiTexts))]
        public List<EthernetPortPropertyGridModel> EthernetPorts { get; private set; }

        /// <summary>
        /// Non-null input that is not a DevicePortalObject fails at the cast, after base.SetModel
        /// has already run.
        /// </summary>
        public override void SetModel(IPortalObject portalObject)
        {
            if (portalObject is null)
            {
                throw new ArgumentNullException(nameof(portalObject));
            }

            base.SetModel(portalObject);
            
            var devicePortalObject = (DevicePortalObject)portalObject;
            SerialPorts = new List<SerialPortPropertyGridModel>(devicePortalObject.SerialPorts.Select(serialPort => new SerialPortPropertyGridModel(serialPort)));
            // Here only enabled ports of type Default are kept. GetAdditionalProperties later
            // replaces them with all enabled ports.
            EthernetPorts = new List<EthernetPortPropertyGridModel>(devicePortalObject.EthernetPorts.Where(ethernetPort => ethernetPort.Enabled && ethernetPort.EthernetPortType == EthernetPortType.Default).Select(ethernetPort => new EthernetPortPropertyGridModel(ethernetPort)));
        }

        public override void PropertyValueChanged(Property property)
        {
            base.PropertyValueChanged(property);

            // EtherCATSlaveCount is the only name that does not raise a refresh.
            if (property.Name != "EtherCATSlaveCount")
            {
                RaiseRefreshNeeded();
            }
        }

        private List<Property> GetAdditionalProperties(BFIDevice device)
        {
            var properties = new List<Property>();

            // With two enabled Default ports, or a Master port that is disabled, the warning row
            // is added. A null port list adds no warning.
            if (Model.EthernetPorts != null && !Model.EthernetPorts.Any(x => (x.EthernetPortType == EthernetPortType.Master || x.EthernetPortType == EthernetPortType.Slave) && x.Enabled))
            {
                var property = new Property
                {
                    DisplayName = "Ethernet Port",
                    Value = "No Ethernet Master port has been configured. One port needs to be configured differently than default to support Ethernet communication.",
                    ValueTemplateKey = "StringPropertyTemplate"
                };

                properties.Add(property);
            }

            // The list is cleared and refilled in place, so it keeps the same instance. This
            // throws if SetModel has not set it yet.
            EthernetPorts.Clear();

            var configuredEthernetPorts = Model.EthernetPorts ?? Enumerable.Empty<EthernetPort>();
            EthernetPorts.AddRange(new List<EthernetPortPropertyGridModel>(configuredEthernetPorts.Where(ethernetPort => ethernetPort.Enabled).Select(ethernetPort => new EthernetPortPropertyGridModel(ethernetPort))));
            return properties;
        }
    }
}

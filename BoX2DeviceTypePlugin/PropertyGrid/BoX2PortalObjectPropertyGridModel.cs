/*
 * Presents a BoX2 portal object in a property grid, exported through MEF as an IPropertyGridModel
 * so a container can find it. The scalar properties read and write straight through to the wrapped
 * Model and its WebServerSettings, and hold no copies of their own. The two port collections are
 * built once and then refilled from the model's enabled ports. SetModel must run before any
 * property is read, since it attaches the model, starts watching the model's Device property, and
 * fills the port lists right away.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;

using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.PropertyGrid;
using TelriRa.AutomationPortal.Api.PropertyGrid;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.BoX2DeviceTypePlugin.Api;
using TelriRa.BoX2DeviceTypePlugin.PropertyGrid;
using Cinch;

namespace TelriRa.BoX2DeviceTypePlugin.PropertyGrid
{
    [Export(typeof(IPropertyGridModel))]
    class BoX2PortalObjectPropertyGridModel : PropertyGridModel<BoX2PortalObject>
    {
        /// <summary>
        /// Created again on every SetModel call and kept in this field so the observer stays
        /// referenced while this grid model is alive.
        /// </summary>
        private PropertyObserver<IPortalObject> m_DevicePropertyObserver;

        /// <summary>
        /// The collections are created once and only ever cleared and refilled, so any grid binding
        /// keeps the same instances across updates.
        /// </summary>
        public BoX2PortalObjectPropertyGridModel()
        {
            SerialPorts  = new ObservableCollection<SerialPortPropertyGridModel>();
            EthernetPorts = new ObservableCollection<BoX2EthernetPortPropertyGridModel>();
        }

        [CategoryResource("PropertyGrid_Category_Identification", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_Name", typeof(ApiTexts))]
        public string Name
        {
            get
            {
                return Model.Name;
            }
            set
            {
                Model.Name = value;
            }
        }

        [CategoryResource("PropertyGrid_Category_Identification", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_SerialNumber", typeof(ApiTexts))]
        public string SerialNumber
        {
            get
            {
                return Model.SerialNumber;
            }
            set
            {
                Model.SerialNumber = value;
            }
        }

        /// <summary>
        /// Has a getter only, so the grid can show this path but cannot edit it.
        /// </summary>
        [CategoryResource("PropertyGrid_Category_Identification", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_ProjectPath", typeof(ApiTexts))]
        public string IxProjectPath
        {
            get
            {
                return Model.IxFilePath;
            }
        }

        [ReadOnly(true)]
        [CategoryResource("PropertyGrid_Category_PortSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_SerialPorts", typeof(ApiTexts))]
        public ObservableCollection<SerialPortPropertyGridModel> SerialPorts
        {
            get;
            private set;
        }

        [ReadOnly(true)]
        [CategoryResource("PropertyGrid_Category_PortSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_EthernetPorts", typeof(ApiTexts))]
        public ObservableCollection<BoX2EthernetPortPropertyGridModel> EthernetPorts
        {
            get;
            private set;
        }

        /// <summary>
        /// This and the other web server properties read through Model.WebServerSettings each time,
        /// so that object must be set before the grid reads them.
        /// </summary>
        [CategoryResource("PropertyGrid_Category_WebServerSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_WebServer_Enable", typeof(ApiTexts))]
        public bool EnableWebServer
        {
            get
            {
                return Model.WebServerSettings.Enable;
            }
            set
            {
                Model.WebServerSettings.Enable = value;
            }
        }

        [CategoryResource("PropertyGrid_Category_WebServerSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_WebServer_Port", typeof(ApiTexts))]
        public int WebServerPort
        {
            get
            {
                return Model.WebServerSettings.Port;
            }
            set
            {
                Model.WebServerSettings.Port = value;
            }
        }

        [CategoryResource("PropertyGrid_Category_WebServerSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_WebServer_EnableFormsAuthentication", typeof(ApiTexts))]
        public bool EnableFormsAuthentication
        {
            get
            {
                return Model.WebServerSettings.EnableFormsAuthentication;
            }
            set
            {
                Model.WebServerSettings.EnableFormsAuthentication = value;
            }
        }

        [CategoryResource("PropertyGrid_Category_WebServerSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_WebServer_Username", typeof(ApiTexts))]
        public string WebServerUsername
        {
            get
            {
                return Model.WebServerSettings.Username;
            }
            set
            {
                Model.WebServerSettings.Username = value;
            }
        }

        [CategoryResource("PropertyGrid_Category_WebServerSettings", typeof(ApiTexts))]
        [DisplayNameResource("Propertygrid_Property_WebServer_Password", typeof(ApiTexts))]
        public string WebServerPassword
        {
            get
            {
                return Model.WebServerSettings.Password;
            }
            set
            {
                Model.WebServerSettings.Password = value;
            }
        }

        public override void SetModel(IPortalObject portalObject)
        {
            // The check runs before the base call, so a null argument leaves the current model and
            // observer as they were.
            if (portalObject == null)
                throw new ArgumentNullException(nameof(portalObject));

            // This comes first because UpdateCommunicationPorts reads Model, which must already
            // refer to portalObject.
            base.SetModel(portalObject);

            // Listen to changes in the Device instance if assigned.
            m_DevicePropertyObserver = new PropertyObserver<IPortalObject>(portalObject)
                .RegisterHandler(x => ((BoX2Device)x.Device), x => UpdateCommunicationPorts());

            // Since the Device instance might be assigned after this function is called,
            // we need to call update communicationports manually. This because
            // It is possible that the UpdateCommunicationPorts function is hooked up to the
            // event handler after the Device instance is assigned.
            UpdateCommunicationPorts();
        }

        /// <summary>
        /// Rebuilds both port lists from the current model and is also run by the observer when
        /// Device changes. Clearing before refilling drops ports that have since been disabled or
        /// removed.
        /// </summary>
        private void UpdateCommunicationPorts()
        {
            SerialPorts.Clear();
            // The cast throws InvalidCastException if the model is not a DevicePortalObject.
            var model = (DevicePortalObject)Model;
            {
                // Only enabled serial ports are kept, each wrapped in its own grid model. For
                // example, two enabled ports out of four give two entries.
                foreach (var serialPort in
                         from serialPort in model.SerialPorts
                         where serialPort.Enabled
                         select new SerialPortPropertyGridModel(serialPort))
                {
                    SerialPorts.Add(serialPort);
                }
            }
            EthernetPorts.Clear();
            // An Ethernet port is kept only if it is enabled and its type is EnetTcpUdp. For
            // example, three ports give one entry when one is disabled and one has another type.
            foreach (var ethernetPort in
                     from ethernetPort in model.EthernetPorts
                     where ethernetPort.Enabled && ethernetPort.EthernetPortType == EthernetPortType.EnetTcpUdp
                     select new BoX2EthernetPortPropertyGridModel(ethernetPort))
            {
                // Each Add raises a collection change, so a bound grid sees the list grow one item
                // at a time after the Clear.
                EthernetPorts.Add(ethernetPort);
            }
        }
    }
}

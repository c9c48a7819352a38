/*
 * Presents a panel object to the property grid, grouped into identification, port, remote access
 * and web server settings. Most properties read and write straight through to the model or its
 * settings objects, so grid edits change the model immediately. SetModel must run before the grid
 * uses the instance: it binds the model, checks the device type and builds the two port lists.
 * Those lists are snapshots taken at that moment and are not rebuilt if the model's ports change
 * later.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.PropertyGrid;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.PropertyGrid;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;

namespace TelriRa.IxDeviceTypePlugin.PropertyGrid
{
    /// <summary>
    /// Exported through MEF as an IPropertyGridModel so the grid can discover it.
    /// </summary>
    [Export(typeof(IPropertyGridModel))]
    internal class IxPanelPropertyGridModel : PropertyGridModel<IxPanelObject>
    {
        /// <summary>
        /// The name of the panel.
        /// </summary>
        [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_Identification), typeof(ApiTexts))]
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_Name), typeof(ApiTexts))]
        public string Name
        {
            // Goes through PortalObject, so a model that does not derive from it throws
            // InvalidCastException here.
            get => ((PortalObject)Model).Name;
            set => ((PortalObject)Model).Name = value;
        }

        /// <summary>
        /// The path to the automation project.
        /// </summary>
        [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_Identification), typeof(ApiTexts))]
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_ProjectPath), typeof(ApiTexts))]
        public string ProjectPath => Model.FilePath;

        /// <summary>
        /// The serial ports.
        /// </summary>
        [ReadOnly(true)]
        [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_PortSettings), typeof(ApiTexts))]
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_SerialPorts), typeof(ApiTexts))]
        public List<SerialPortPropertyGridModel> SerialPorts { get; private set; }

        /// <summary>
        /// The ethernet ports.
        /// </summary>
        [ReadOnly(true)]
        [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_PortSettings), typeof(ApiTexts))]
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_EthernetPorts), typeof(ApiTexts))]
        public List<EthernetPortPropertyGridModel> EthernetPorts { get; private set; }

        /// <summary>
        /// True to enable the remote access module.
        /// </summary>
        [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_RemoteAccessSettings), typeof(ApiTexts))]
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_EnableRemoteAccess), typeof(ApiTexts))]
        public bool Enable
        {
            // Each remote access property reads Model.VncSettings on every access, so the settings
            // object must be non-null once a model is set.
            get => Model.VncSettings.Enable;
            set => Model.VncSettings.Enable = value;
        }

        /// <summary>
        /// The viewer TCP port.
        /// </summary>
        [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_RemoteAccessSettings), typeof(ApiTexts))]
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_ViewerTcpPort), typeof(ApiTexts))]
        public uint ViewerTcpPort
        {
            // No range check is made here, so any uint value passes through to the model.
            get => Model.VncSettings.ViewerTcpPort;
            set => Model.VncSettings.ViewerTcpPort = value;
        }

        /// <summary>
        /// The browser TCP port.
        /// </summary>
        [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_RemoteAccessSettings), typeof(ApiTexts))]
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_BrowserTcpPort), typeof(ApiTexts))]
        public uint BrowserTcpPort
        {
            get => Model.VncSettings.BrowserTcpPort;
            set => Model.VncSettings.BrowserTcpPort = value;
        }

        /// <summary>
        /// VNC password for view-only access.
        /// </summary>
        [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_RemoteAccessSettings), typeof(ApiTexts))]
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_ViewOnlyPassword), typeof(ApiTexts))]
        public string ViewOnlyPassword
        {
            // Both VNC passwords are passed through to the model as entered, without any
            // transformation.
            get => Model.VncSettings.ViewOnlyPassword;
            set => Model.VncSettings.ViewOnlyPassword = value;
        }

        /// <summary>
        /// VNC password for full control.
        /// </summary>
        [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_RemoteAccessSettings), typeof(ApiTexts))]
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_FullAccessPassword), typeof(ApiTexts))]
        public string FullAccessPassword
        {
            get => Model.VncSettings.FullAccessPassword;
            set => Model.VncSettings.FullAccessPassword = value;
        }

        /// <summary>
        /// True if the web server should be enabled.
        /// </summary>
        [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_WebServerSettings), typeof(ApiTexts))]
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_WebServer_Enable), typeof(ApiTexts))]
        public bool EnableWebServer
        {
            // Each web server property reads Model.WebServerSettings on every access, so that
            // object must be non-null once a model is set.
            get => Model.WebServerSettings.Enable;
            set => Model.WebServerSettings.Enable = value;
        }

        /// <summary>
        /// The port number to run HTTP server on.
        /// </summary>
        [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_WebServerSettings), typeof(ApiTexts))]
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_WebServer_Port), typeof(ApiTexts))]
        public int WebServerPort
        {
            // The port is an int and no range check is made here, so negative or out-of-range
            // values pass through to the model.
            get => Model.WebServerSettings.Port;
            set => Model.WebServerSettings.Port = value;
        }

        /// <summary>
        /// True if Forms Authentication should be used.
        /// </summary>
        [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_WebServerSettings), typeof(ApiTexts))]
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_WebServer_EnableFormsAuthentication), typeof(ApiTexts))]
        public bool EnableFormsAuthentication
        {
            get => Model.WebServerSettings.EnableFormsAuthentication;
            set => Model.WebServerSettings.EnableFormsAuthentication = value;
        }

        /// <summary>
        /// Username used when logging into the web client.
        /// </summary>
        [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_WebServerSettings), typeof(ApiTexts))]
        [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_WebServer_Username), typeof(ApiTexts))]
        public string WebServerUsername
        {
            get => Model.WebServerSettings.Username;
            set => Model.WebServerSettings.Username = value;
        }

        /// <summary>
        /// Password used when logging into the web client.
        /// </summary>
        [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_WebServerSettings), typeof(ApiTexts))]
        [DisplayNameResource("Propertygrid_Property_WebServer_Password", typeof(ApiTexts))]
        public string WebServerPassword
        {
            // Passed through to the model as entered, like the VNC passwords.
            get => Model.WebServerSettings.Password;
            set => Model.WebServerSettings.Password = value;
        }

        /// <inheritdoc />
        public override void SetModel(IPortalObject portalObject)
        {
            // Checked before base.SetModel so a null argument fails with a clear parameter name.
            if (portalObject == null)
            {
                throw new System.ArgumentNullException(nameof(portalObject));
            }

            // Binds Model. The port lists below read Model, so this call has to come first.
            base.SetModel(portalObject);

            // The value is discarded, and the cast runs only for its check. A device of another
            // type throws InvalidCastException, while a null Device casts to null and passes.
            _ = (IxDevice)portalObject.Device; // Note: An exception is thrown here if the type doesn't comply.

            // Only enabled serial ports are listed. For example, with three serial ports of which
            // two are enabled, the list holds two entries.
            SerialPorts = new List<SerialPortPropertyGridModel>(from serialPort in Model.SerialPorts
                where serialPort.Enabled
                select new SerialPortPropertyGridModel(serialPort));

            // Ethernet ports must be both enabled and of type ESB_Device. An enabled port of any
            // other type is left out.
            EthernetPorts = new List<EthernetPortPropertyGridModel>(from ethernetPort in Model.EthernetPorts
                where ethernetPort.Enabled && ethernetPort.EthernetPortType == EthernetPortType.ESB_Device
                select new EthernetPortPropertyGridModel(ethernetPort));
        }
    }
}

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO.Ports;
using System.Linq;
using System.Linq.Expressions;

using Cinch;

using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.PropertyGrid;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.PropertyGrid;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;
using TelriRa.SoftControlDeviceTypePlugin.Api;

namespace TelriRa.SoftControlDeviceTypePlugin.PropertyGrid
{
    /// <summary>
    /// Exported through MEF for SoftControlObject. The scalar properties read and write straight
    /// through to Model. The port lists are separate collections that are rebuilt from the model
    /// whenever its Device property changes.
    /// </summary>
    [Export(typeof(IPropertyGridModel))]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Instantiated through MEF.")]
    internal class SoftControlObjectPropertyGridModel : PropertyGridModel<SoftControlObject>
    {
        /// <summary>
        /// Holds the observer created in SetModel. Each SetModel call replaces it with a new
        /// observer for the new object.
        /// </summary>
        private PropertyObserver<IPortalObject> m_DevicePropertyObserver;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SoftControlObjectPropertyGridModel"/> class.
        /// </summary>
        public SoftControlObjectPropertyGridModel()
        {
            // Created once and never reassigned, because the setters are private and only called
            // here. The same instances stay bound to the grid and are only cleared and refilled.
            SerialPorts = new ObservableCollection<SerialPortPropertyGridModel>();
            EthernetPorts = new ObservableCollection<EthernetPortPropertyGridModel>();
        }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [CategoryResource("PropertyGrid_Category_Identification", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_Name", typeof(ApiTexts))]
        public string Name
        {
            get { return Model.Name; }
            set { Model.Name = value; }
        }

        /// <summary>
        ///     Gets the CoDeSys project path.
        /// </summary>
        /// <value>The CoDeSys project path.</value>
        [CategoryResource("PropertyGrid_Category_Identification", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_ProjectPath", typeof(ApiTexts))]
        public string CoDeSysProjectPath
        {
            // There is no setter, so the grid can show the path but never change it.
            get { return Model.CoDeSysFilePath; }
        }


        /// <summary>
        ///     Gets the IX-IO project path.
        /// </summary>
        /// <value>The IX-IO project path.</value>
        [CategoryResource("PropertyGrid_Category_Identification", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_ProjectPath", typeof(ApiTexts))]
        public string IxProjectPath
        {
            get { return Model.IxFilePath; }
        }

        /// <summary>
        ///     Gets or sets the serial port.
        /// </summary>
        /// <value>The serial port.</value>
        [ReadOnly(true)]
        [CategoryResource("PropertyGrid_Category_PortSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_SerialPorts", typeof(ApiTexts))]
        public ObservableCollection<SerialPortPropertyGridModel> SerialPorts { get; private set; }

        /// <summary>
        ///     Gets or sets the Ethernet ports.
        /// </summary>
        /// <value>The Ethernet ports.</value>
        [ReadOnly(true)]
        [CategoryResource("PropertyGrid_Category_PortSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_EthernetPorts", typeof(ApiTexts))]
        public ObservableCollection<EthernetPortPropertyGridModel> EthernetPorts { get; private set; }

        /// <summary>
        ///     Gets or sets a value indicating whether to enable remote access.
        /// </summary>
        /// <value><c>true</c> if enable remote access; otherwise, <c>false</c>.</value>
        [CategoryResource("PropertyGrid_Category_RemoteAccessSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_EnableRemoteAccess", typeof(ApiTexts))]
        public bool Enable
        {
            // Every access dereferences Model.VncSettings, so the model must already hold a
            // settings object before the grid reads or writes these properties.
            get { return Model.VncSettings.Enable; }
            set { Model.VncSettings.Enable = value; }
        }

        /// <summary>
        ///     Gets or sets the viewer TCP port.
        /// </summary>
        /// <value>The viewer TCP port.</value>
        [CategoryResource("PropertyGrid_Category_RemoteAccessSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_ViewerTcpPort", typeof(ApiTexts))]
        public uint ViewerTcpPort
        {
            // There is no range check here. Whatever value the grid accepts goes to the settings
            // unchanged.
            get { return Model.VncSettings.ViewerTcpPort; }
            set { Model.VncSettings.ViewerTcpPort = value; }
        }

        /// <summary>
        ///     Gets or sets the browser TCP port.
        /// </summary>
        /// <value>The browser TCP port.</value>
        [CategoryResource("PropertyGrid_Category_RemoteAccessSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_BrowserTcpPort", typeof(ApiTexts))]
        public uint BrowserTcpPort
        {
            get { return Model.VncSettings.BrowserTcpPort; }
            set { Model.VncSettings.BrowserTcpPort = value; }
        }

        /// <summary>
        ///     Gets or sets the view only password.
        /// </summary>
        /// <value>The view only password.</value>
        [CategoryResource("PropertyGrid_Category_RemoteAccessSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_ViewOnlyPassword", typeof(ApiTexts))]
        public string ViewOnlyPassword
        {
            get { return Model.VncSettings.ViewOnlyPassword; }
            set { Model.VncSettings.ViewOnlyPassword = value; }
        }

        /// <summary>
        ///     Gets or sets the full access password.
        /// </summary>
        /// <value>The full access password.</value>
        [CategoryResource("PropertyGrid_Category_RemoteAccessSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_FullAccessPassword", typeof(ApiTexts))]
        public string FullAccessPassword
        {
            get { return Model.VncSettings.FullAccessPassword; }
            set { Model.VncSettings.FullAccessPassword = value; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether to enable the web server.
        /// </summary>
        /// <value><c>true</c> if enable the web server; otherwise, <c>false</c>.</value>
        [CategoryResource("PropertyGrid_Category_WebServerSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_WebServer_Enable", typeof(ApiTexts))]
        public bool EnableWebServer
        {
            // Like the remote access group, these properties dereference Model.WebServerSettings
            // on every access, so it must be set beforehand.
            get { return Model.WebServerSettings.Enable; }
            set { Model.WebServerSettings.Enable = value; }
        }

        /// <summary>
        ///     Gets or sets the web server port.
        /// </summary>
        /// <value>The web server port.</value>
        [CategoryResource("PropertyGrid_Category_WebServerSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_WebServer_Port", typeof(ApiTexts))]
        public int WebServerPort
        {
            get { return Model.WebServerSettings.Port; }
            set { Model.WebServerSettings.Port = value; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether to enable forms authentication for the web server.
        /// </summary>
        /// <value><c>true</c> if enable forms authentication for the web server; otherwise, <c>false</c>.</value>
        [CategoryResource("PropertyGrid_Category_WebServerSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_WebServer_EnableFormsAuthentication", typeof(ApiTexts))]
        public bool EnableFormsAuthentication
        {
            get { return Model.WebServerSettings.EnableFormsAuthentication; }
            set { Model.WebServerSettings.EnableFormsAuthentication = value; }
        }

        /// <summary>
        ///     Gets or sets the web server username.
        /// </summary>
        /// <value>The web server username.</value>
        [CategoryResource("PropertyGrid_Category_WebServerSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_WebServer_Username", typeof(ApiTexts))]
        public string WebServerUsername
        {
            get { return Model.WebServerSettings.Username; }
            set { Model.WebServerSettings.Username = value; }
        }

        /// <summary>
        ///     Gets or sets the web server password.
        /// </summary>
        /// <value>The web server password.</value>
        [CategoryResource("PropertyGrid_Category_WebServerSettings", typeof(ApiTexts))]
        [DisplayNameResource("Propertygrid_Property_WebServer_Password", typeof(ApiTexts))]
        public string WebServerPassword
        {
            get { return Model.WebServerSettings.Password; }
            set { Model.WebServerSettings.Password = value; }
        }

        [SuppressMessage("Portal.Svlt.CSharp.Rules", "InternalRules.Svlt0502:CatchExceptionsAsNarrowAsPossible", Justification = "Defaults to true for Util.SafeDispatch()")]
        public override void SetModel(IPortalObject portalObject)
        {
            // Checked before anything else, so a null argument fails here, naming the parameter,
            // before the base class or the observer receive it.
            if (portalObject == null)
            {
                throw new ArgumentNullException("portalObject");
            }

            // The base call must come first because UpdateCommunicationPorts reads
            // Model.SerialPorts and Model.EthernetPorts.
            base.SetModel(portalObject);

            // Filled now because the observer below reacts only to later changes of Device, never
            // to the current value.
            UpdateCommunicationPorts();

            // Builds the expression x => (SoftControlDevice)x.Device by hand. GetProperty returns
            // null if IPortalObject has no public Device property, and Expression.Property then
            // throws.
            ParameterExpression parameter = Expression.Parameter(typeof(IPortalObject), "x");
            // Any change notification for Device rebuilds both port lists from the model.
            m_DevicePropertyObserver = new PropertyObserver<IPortalObject>(portalObject).RegisterHandler(Expression.Lambda<Func<IPortalObject, object>>(Expression.Convert(Expression.Property(parameter, typeof(IPortalObject).GetProperty("Device")), typeof(SoftControlDevice)), parameter), x => UpdateCommunicationPorts());
        }

        /// <summary>
        /// Rebuilds both lists from the current model. Only enabled serial ports are kept, and only
        /// enabled Ethernet ports of type Standard. Each kept port is wrapped in a new grid model,
        /// so items from the previous fill are discarded rather than reused.
        /// </summary>
        private void UpdateCommunicationPorts()
        {
            // Cleared first so that repeated calls, one per Device change, do not add duplicate
            // entries.
            this.SerialPorts.Clear();
            foreach (SerialPortPropertyGridModel serialPort in Model.SerialPorts.Where(serialPort => serialPort.Enabled).Select(serialPort => new SerialPortPropertyGridModel(serialPort)))
            {
                this.SerialPorts.Add(serialPort);
            }

            this.EthernetPorts.Clear();
            // A port that is disabled, or whose EthernetPortType is anything other than Standard,
            // never appears in the grid.
            foreach (EthernetPortPropertyGridModel ethernetPort in Model.EthernetPorts.Where(ethernetPort => ethernetPort.Enabled && ethernetPort.EthernetPortType == EthernetPortType.Standard).Select(ethernetPort => new EthernetPortPropertyGridModel(ethernetPort)))
            {
                this.EthernetPorts.Add(ethernetPort);
            }
        }
    }
}

/*
 * Presents a device found by a network scan to the UI by forwarding its scanned values and
 * matching its hardware type to a known entry in the hardware list. That match decides the image,
 * the drag help text and whether a portal object can be made at all. CreateAsync loads the known
 * device from the device service and has the creator service build a portal object from it. It
 * then writes the scanned IP address into that object's ethernet ports.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.Connection;
using Microsoft.Practices.Prism.Commands;

using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Data;
using TelriRa.Common.DragDrop;
using TelriRa.AutomationPortal.RemoteControl.Vnc;
using TelriRa.AutomationPortal.Workspace;

namespace TelriRa.AutomationPortal.Devices.ScanNetwork.ViewModels
{
    [CLSCompliant(false)]
    public class ScannedNetworkDeviceViewModel : IScannedNetworkDevice, IPortalObjectCreator, IVisualFeedback
    {
        /// <summary>
        /// Source of every scanned value the forwarding properties return; Age also writes back to
        /// it.
        /// </summary>
        private readonly IScannedNetworkDevice _wrappedDevice;
        private readonly IPortalObjectCreatorService _portalObjectCreatorService;        
        private readonly IDeviceService _deviceService;
        private readonly IVncService _vncService;
        private readonly ICommand _connectToVncInNewTabCommand;
        /// <summary>
        /// Known hardware entry found by hardware type name, or null when the scanned type is not
        /// in the list.
        /// </summary>
        private readonly IDevice _hardwareDevice;
        private readonly bool _isValid;      

        public ScannedNetworkDeviceViewModel(IScannedNetworkDevice wrappedDevice, IPortalObjectCreatorService portalObjectCreatorService,
                                             IDeviceService deviceService, IVncService vncService, Func<string, IDevice> deviceProvider)
        {
            _wrappedDevice = wrappedDevice;
            _portalObjectCreatorService = portalObjectCreatorService;            
            _deviceService = deviceService;
            _vncService = vncService;
            _connectToVncInNewTabCommand = new DelegateCommand(ConnectToVncInNewTab);
            // The provider is called only here, so IsValid and the image choice stay fixed for the
            // life of this object; a hardware entry that appears later is not picked up.
            _hardwareDevice = deviceProvider(_wrappedDevice.HardwareType);
            _isValid = _hardwareDevice != null;
        }

        public bool IsValid
        {
            get { return _isValid; }
        }

        public IScannedNetworkDevice WrappedDevice
        {
            get { return _wrappedDevice; }            
        }

        public string HardwareType
        {
            get
            {
                return _wrappedDevice.HardwareType;
            }
        }

        public string Description
        {
            get
            {
                return _wrappedDevice.Description;
            }
        }

        public string IpAddress
        {
            get
            {
                return _wrappedDevice.IpAddress;
            }
        }

        public string MacAddress
        {
            get
            {
                return _wrappedDevice.MacAddress;
            }
        }

        /// <summary>
        /// Prefers the known hardware image, an absolute URI, and falls back to the image reported
        /// by the scan when the hardware type is unknown.
        /// </summary>
        public string ImageSource
        {
            get
            {
                if (_isValid)
                    return _hardwareDevice.AbsoluteImageUri;

                return _wrappedDevice.ImageSource;
            }
        }

        /// <summary>
        /// Reads and writes go straight through to the wrapped scanned device, so this object keeps
        /// no age of its own.
        /// </summary>
        public int Age
        {
            get
            {
                return _wrappedDevice.Age;
            }
            set
            {
                _wrappedDevice.Age = value;
            }
        }

        public bool SupportsVnc
        {
            get
            {
                return _wrappedDevice.SupportsVnc;
            }
        }

        public string VendorName
        {
            get
            {
                return _wrappedDevice.VendorName;
            }
        }

        public ICommand ConnectToVncInNewTabCommand
        {
            get
            {
                return _connectToVncInNewTabCommand;
            }
        }

        /// <summary>
        /// Returns null when the hardware type is unknown or the device service has no entry for
        /// its Id; otherwise it awaits the creator service and then sets the port addresses on the
        /// result.
        /// </summary>
        public async Task<IPortalObject> CreateAsync()
        {
            IPortalObject createdPortalObject = null;

            // Check if the dragged device is valid i.e. known to the hardware list
            if (IsValid)
            {
                // search the data base for such device
                var device = _deviceService.Get(_hardwareDevice.Id);

                if (device != null)
                {
                    // Create the portal object async, since it's a part of the deserialization in the service which will lock the UI thread
                    createdPortalObject = await _portalObjectCreatorService.CreateAsync(device);
                }
            }

            // Runs even when nothing was created; the type pattern in ConfigureDevice fails on
            // null, so a null result passes through unchanged.
            ConfigureDevice(createdPortalObject);

            return createdPortalObject;
        }

        public Task<IDragDataContext> CreateDataContextAsync()
        {
            // Unknown hardware types get a fixed placeholder icon instead of the image reported by
            // the scan.
            string iconImage = IsValid ? _hardwareDevice.AbsoluteImageUri : "/WARP;component/Images/device_unknown.png";
            // Nothing here is awaited, so the new context is wrapped in an already completed task.
            return Task.FromResult<IDragDataContext>(new ScannedDragDataContext(this) { ImageUrl = iconImage });
        }

        private void ConnectToVncInNewTab()
        {
            // Opens the session at the scanned IP address, not at any address stored on the known
            // hardware entry.
            _vncService.OpenVncInDocumentWindow(_wrappedDevice.IpAddress);
        }

        /// <summary>
        /// Sets the ip of all ethernet ports that are neither of kind WAN nor Forced
        /// to the ip of the scanned device
        /// </summary>
        /// <param name="portalObject"></param>
        private void ConfigureDevice(IPortalObject portalObject)
        {
            if (portalObject is IDevicePortalObject devicePortalObject)
            {
                EthernetPort[] ports = devicePortalObject.EthernetPorts;
                for (int i = 0; i < ports.Length; ++i)
                {
                    EthernetPort port = ports[i];
                    // For example, a device with one WAN port and two other ports gets the scanned
                    // address on the two other ports only; WAN and Forced ports are left as they
                    // are.
                    if (port.EthernetPortType != EthernetPortType.WAN && port.EthernetPortType != EthernetPortType.Forced)
                    {
                        port.IPAddress = this.IpAddress;
                    }
                }
            }
        }


        /// <summary>
        /// Drag context for a scanned device; it holds the view model so the help text can tell a
        /// matched hardware type from an unknown one.
        /// </summary>
        class ScannedDragDataContext : DragDataContext
        {
            private readonly ScannedNetworkDeviceViewModel _viewModel;

            public ScannedDragDataContext(ScannedNetworkDeviceViewModel viewModel)
            {
                _viewModel = viewModel;
            }

            public override void Update(IDataObject data)
            {
                // Base handling runs first, before any of the early returns below.
                base.Update(data);

                if (data == null)
                {
                    return;
                }

                // The checks run in order: a missing device view model in the drag data wins over
                // an unknown hardware type, and the plain add text appears only when both checks
                // pass.
                if ((data.GetData("Device") as IDeviceViewModel) == null)
                {
                    HelpText = "Can not add this device since it's already added in the tab.";
                    return;
                }

                if (!_viewModel.IsValid)
                {
                    HelpText = "This hardware device type : " + _viewModel.HardwareType + " ,is unknown in the scan list, there will be no image and it has to be configured afterwards manually.";
                    return;
                }

                HelpText = "Add this device.";
            }
        }
    }
}

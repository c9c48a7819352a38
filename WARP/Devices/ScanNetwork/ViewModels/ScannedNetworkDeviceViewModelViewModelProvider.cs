/*
 * Builds a ScannedNetworkDeviceViewModel for each scanned network device and is exported through
 * MEF under IScannedNetworkDeviceViewModelProvider. It hands each view model the device, portal
 * object creator and VNC services that MEF supplies to its importing constructor.
 */
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Data;
using TelriRa.AutomationPortal.RemoteControl.Vnc;

namespace TelriRa.AutomationPortal.Devices.ScanNetwork.ViewModels
{
    [Export(typeof(IScannedNetworkDeviceViewModelProvider))]
    public class ScannedNetworkDeviceViewModelViewModelProvider : IScannedNetworkDeviceViewModelProvider
    {
        private readonly IDeviceService _deviceService;
        private readonly IPortalObjectCreatorService _portalObjectCreatorService;
        private readonly IVncService _vncService;

        [ImportingConstructor]
        public ScannedNetworkDeviceViewModelViewModelProvider(IDeviceService deviceService, IPortalObjectCreatorService portalObjectCreatorService, IVncService vncService)
        {
            _portalObjectCreatorService = portalObjectCreatorService;
            _deviceService = deviceService;
            _vncService = vncService;
        }
        
        public ScannedNetworkDeviceViewModel Provide(IScannedNetworkDevice networkDevice)
        {
            // Each call returns a new view model; the lambda looks a hardware type up by name in
            // the device service and is run once, inside the view model constructor.
            return new ScannedNetworkDeviceViewModel(networkDevice, _portalObjectCreatorService, _deviceService, _vncService, name=> _deviceService.GetByName(name));
        }
    }
}

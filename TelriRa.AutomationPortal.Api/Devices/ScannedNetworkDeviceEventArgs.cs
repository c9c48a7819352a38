/*
 * Carries one scanned network device to event handlers; it is set once in the constructor and the
 * private setter keeps it from being replaced afterwards.
 */
using System;

namespace TelriRa.AutomationPortal.Api.Devices
{
    public class ScannedNetworkDeviceEventArgs : EventArgs
    {
        private IScannedNetworkDevice _scannedNetworkDevice;

        public ScannedNetworkDeviceEventArgs(IScannedNetworkDevice scannedNetworkDevice)
        {
            ScannedNetworkDevice = scannedNetworkDevice;
        }

        public IScannedNetworkDevice ScannedNetworkDevice
        {
            get { return _scannedNetworkDevice; }
            private set { _scannedNetworkDevice = value; }
        }
    }
}

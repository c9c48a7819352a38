using System;

namespace TelriRa.AutomationPortal.Api.Devices
{
    /// <summary>
    /// Scans the network for devices of one kind.
    /// </summary>
    public interface IScanNetworkProvider
    {
        /// <summary>
        /// Found and lost devices are reported through these events, not through return values.
        /// </summary>
        event EventHandler<ScannedNetworkDeviceEventArgs> DeviceAdded;

        event EventHandler<ScannedNetworkDeviceEventArgs> DeviceRemoved;

        event EventHandler<EventArgs> ScanCompleted;

        void Start();

        void DoScan();
    }
}

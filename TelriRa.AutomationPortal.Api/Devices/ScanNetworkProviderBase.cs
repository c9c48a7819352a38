using System;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace TelriRa.AutomationPortal.Api.Devices
{
    /// <summary>
    ///     An abstract class that creates a bindable collection of scanned network devices and implements the scan events.
    /// </summary>
    public abstract class ScanNetworkProviderBase : IScanNetworkProvider
    {
        /// <summary>
        /// Readonly and exposed directly through Devices, so bindings and callers always see this
        /// one instance; it must not be replaced.
        /// </summary>
        private readonly ObservableCollection<IScannedNetworkDevice> devices;
        /// <summary>
        /// WPF takes this lock when it reads Devices for binding; writes from other threads must
        /// hold the same lock for that synchronization to cover them.
        /// </summary>
        private readonly object devicesLock = new object();

        /// <summary>
        ///     Default constructor
        /// </summary>
        protected ScanNetworkProviderBase()
        {
            // Setup devices list for data binding
            devices = new ObservableCollection<IScannedNetworkDevice>();

            // Enable data binding collection synchronization support
            BindingOperations.EnableCollectionSynchronization(devices, devicesLock);
        }

        /// <summary>
        ///     Collection of available servers and their IO devices
        /// </summary>
        public ObservableCollection<IScannedNetworkDevice> Devices => devices;

        /// <summary>
        ///     Raised each time a device is discovered
        /// </summary>
        public event System.EventHandler<ScannedNetworkDeviceEventArgs> DeviceAdded;

        /// <summary>
        ///     Raised each time a device is removed
        /// </summary>
        public event System.EventHandler<ScannedNetworkDeviceEventArgs> DeviceRemoved;

        /// <summary>
        ///     Raised when a device scan has been completed
        /// </summary>
        public event System.EventHandler<System.EventArgs> ScanCompleted;

        /// <summary>
        ///     Called when scan has been started
        /// </summary>
        public abstract void Start();

        /// <summary>
        ///     Called when scan should be stopped
        /// </summary>
        public abstract void Stop();

        /// <summary>
        ///     Called when devices should be scanned
        /// </summary>
        public abstract void DoScan();

        /// <summary>
        ///     Adds the sub-classes ability to fire the DeviceAdded event
        /// </summary>
        /// <param name="scannedNetworkDevice">The device that has been discovered</param>
        protected void FireDeviceAdded(IScannedNetworkDevice scannedNetworkDevice)
        {
            // With no subscribers the event is not raised; otherwise a new args object is created
            // for each call.
            if (DeviceAdded != null)
                DeviceAdded(this, new ScannedNetworkDeviceEventArgs(scannedNetworkDevice));
        }

        /// <summary>
        ///     Adds the sub-classes ability to fire the DeviceRemoved event
        /// </summary>
        /// <param name="scannedNetworkDevice">The device that has been removed</param>
        protected void FireDeviceRemoved(IScannedNetworkDevice scannedNetworkDevice)
        {
            if (DeviceRemoved != null)
                DeviceRemoved(this, new ScannedNetworkDeviceEventArgs(scannedNetworkDevice));
        }

        /// <summary>
        ///     Adds the sub-classes ability to fire the ScanCompleted event
        /// </summary>
        protected void FireScanCompleted()
        {
            // Completion carries no data, so EventArgs.Empty is passed.
            ScanCompleted.Fire(this, System.EventArgs.Empty);
        }
    }
}

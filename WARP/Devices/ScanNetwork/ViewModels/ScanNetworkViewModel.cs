namespace TelriRa.AutomationPortal.Devices.ScanNetwork.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows.Data;

    using TelriRa.AutomationPortal.Api.Devices;
    using TelriRa.Common.Mvvm;

    using MEFedMVVM.ViewModelLocator;

    using Microsoft.Practices.Prism.Commands;

    /// <summary>
    /// ViewModel for the Scan Network window.
    /// </summary>
    [CLSCompliant(false)]
    [ExportViewModel(ExportName)]
    [Export]
    public class ScanNetworkViewModel : ActiveAwareViewModelBase
    {
        /// <summary>
        /// Intended export/tag name for this ViewModel.
        /// </summary>
        public const string ExportName = nameof(ScanNetworkViewModel);

        private readonly IEnumerable<IScanNetworkProvider> providers;

        private readonly IScannedNetworkDeviceViewModelProvider networkDeviceViewModelProvider;

        private readonly System.Collections.ObjectModel.ObservableCollection<IScannedNetworkDevice> devices;

        private readonly object locker = new object();

        private readonly System.Windows.Input.ICommand scanCommand;

        private Task task;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanNetworkViewModel"/> class.
        /// </summary>
        /// <param name="providers">List of services that provides scanned network devices.</param>
        /// <param name="networkDeviceViewModelProvider">Provider that provides view models that should be used for scanned
        ///                                              network devices.</param>
        [ImportingConstructor]
        public ScanNetworkViewModel(
            [ImportMany] IEnumerable<IScanNetworkProvider> providers,
            IScannedNetworkDeviceViewModelProvider networkDeviceViewModelProvider)
        {
            this.providers = providers;
            this.devices = new System.Collections.ObjectModel.ObservableCollection<IScannedNetworkDevice>();
            // Lets WPF bindings read the collection while provider events change it on other
            // threads. Every change must hold locker.
            BindingOperations.EnableCollectionSynchronization(this.devices, this.locker);
            this.scanCommand = new DelegateCommand(this.RunScan);
            this.networkDeviceViewModelProvider = networkDeviceViewModelProvider;
            // The first scan starts at construction. The task is kept so RunScan can wait for it.
            this.task = this.StartScan();
        }

        /// <summary>
        /// Gets the list of devices that has been discovered in the network.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IScannedNetworkDevice> Devices => this.devices;

        /// <summary>
        /// Gets a <see cref="System.Windows.Input.ICommand"/> for scanning the network.
        /// </summary>
        public System.Windows.Input.ICommand ScanCommand => this.scanCommand;

        private Task StartScan()
        {
            // No provider is subscribed yet at this point, so clearing without the lock cannot
            // race with the event handlers.
            this.devices.Clear();

            return Task.Run(
                () =>
                    {
                        // Handlers are attached only here, once per provider. RunScan only calls
                        // DoScan, so repeated scans add no duplicate subscriptions.
                        foreach (var provider in this.providers)
                        {
                            provider.DeviceAdded += this.ProviderDeviceAdded;
                            provider.DeviceRemoved += this.ProviderDeviceRemoved;
                            provider.ScanCompleted += this.ProviderScanCompleted;
                            provider.Start();
                        }
                    });
        }

        private void ProviderScanCompleted(object sender, EventArgs e)
        {
        }

        private void RunScan()
        {
            // Wait for the first Scan to complete before allowing to run more scans.
            Task tempTask = this.task;
            // Blocks the caller until every provider has started. A failure during start is
            // rethrown here as an AggregateException.
            tempTask.Wait();

            lock (this.locker)
            {
                this.devices.Clear();
            }

            foreach (var provider in this.providers)
            {
                provider.DoScan();
            }
        }

        private void ProviderDeviceAdded(object sender, ScannedNetworkDeviceEventArgs e)
        {
            // The view model is built outside the lock so the provider call does not hold up other
            // updates.
            IScannedNetworkDevice device = this.networkDeviceViewModelProvider.Provide(e.ScannedNetworkDevice);
            lock (this.locker)
            {
                this.Devices.Add(device);
            }
        }

        private void ProviderDeviceRemoved(object sender, ScannedNetworkDeviceEventArgs e)
        {
            // A device could be "removed" multiple times by multiple providers. 
            lock (this.locker)
            {
                // Only ScannedNetworkDeviceViewModel entries are matched, using Equals on the
                // wrapped device.
                ScannedNetworkDeviceViewModel device = this.Devices.OfType<ScannedNetworkDeviceViewModel>()
                    .FirstOrDefault(d => d.WrappedDevice.Equals(e.ScannedNetworkDevice));
                if (device == null)
                {
                    return;
                }

                this.Devices.Remove(device);
            }
        }
    }
}

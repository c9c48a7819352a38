/*
 * Backs the version-picking dialog: it loads the candidate devices once from the upgrade service,
 * exposes their version strings, and starts with the object's current version selected. The OK
 * command upgrades only when the selection differs from the current version, then asks the view to
 * close with a positive result.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.Common.Mvvm;
using Microsoft.Practices.Prism.Commands;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace TelriRa.AutomationPortal.DeviceVersionSelection.Private.ViewModels
{
    internal class DeviceVersionSelectionViewModel : ViewModelBase
    {
        private readonly IUpgradeDeviceService deviceService;
        /// <summary>
        /// Fetched once in the constructor; Versions and OnOk both read this list, so the offered
        /// strings and the device found on OK come from the same snapshot.
        /// </summary>
        private readonly List<IDevice> availableVersions;
        private string selectedVersion;
        private ICommand okCommand;
        private IPortalObject portalObject;

        public DeviceVersionSelectionViewModel(IUpgradeDeviceService deviceService, IPortalObject portalObject)
        {
            this.deviceService = deviceService;
            availableVersions = deviceService.GetAvailableVersions(portalObject);
            PortalObject = portalObject;
            SelectedVersion = PortalObject.Device.Version;
            OkCommand = new DelegateCommand(OnOk);
        }

        public ICommand OkCommand
        {
            get => okCommand;
            private set => okCommand = value;
        }

        public IPortalObject PortalObject
        {
            get => portalObject;
            private set => portalObject = value;
        }

        public List<string> Versions => availableVersions.Select(x => x.Version).ToList();

        public string SelectedVersion
        {
            get => selectedVersion;
            set
            {
                selectedVersion = value;
                NotifyPropertyChanged(nameof(SelectedVersion));
            }
        }

        private void OnOk()
        {
            // Confirming the current version again closes the dialog without calling Upgrade.
            if (selectedVersion != PortalObject.Device.Version)
            {
                // The first device whose version string equals the selection is used, so duplicate
                // version strings resolve to the earliest entry.
                deviceService.Upgrade(PortalObject, availableVersions.First(SelectedVersionMatchesVersionInList));
            }

            RaiseCloseRequest(true);
        }

        private bool SelectedVersionMatchesVersionInList(IDevice device)
        {
            return device.Version == SelectedVersion;
        }
    }
}

/*
 * Popup view model that upgrades a list of portal objects to their latest version. Both lists
 * start empty and have public setters. Upgrade All is enabled only while MissingDeviceIds is
 * empty. It then calls the upgrade service on each device in list order and closes with true.
 * Cancel closes with false. The store home page address is exposed for a link in the view.
 */
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.DeviceVersionSelection;
using TelriRa.AutomationPortal.Packages;
using TelriRa.Common.Mvvm;
using MEFedMVVM.ViewModelLocator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace TelriRa.AutomationPortal.Project.Private.ViewModels
{
    [ExportViewModel("UpgradeMissingDevicesViewModel")]
    internal class UpgradeMissingDevicesViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the same string as the ExportViewModel attribute and the popup lookup key on
        /// UpgradeMissingDevicesView.
        /// </summary>
        public const string ExportName = "UpgradeMissingDevicesViewModel";

        private readonly IUpgradeDeviceService _upgradeDeviceService;

        [ImportingConstructor]
        public UpgradeMissingDevicesViewModel(IUpgradeDeviceService upgradeDeviceService, IStoreService storeService)
        {
            this._upgradeDeviceService = upgradeDeviceService;
            this.SmartStoreNavigateUri = storeService.StoreHomePageUrl;
            this.UpgradeableDevices = new List<IPortalObject>();
            this.MissingDeviceIds = new List<string>();
            // The lambda re-reads CanUpgradeAll on each query; nothing here raises
            // CanExecuteChanged when MissingDeviceIds is replaced or changed.
            this._upgradeAllCommand = new DelegateCommand(this.UpgradeAll, () => this.CanUpgradeAll);
            this._cancelCommand = new DelegateCommand(this.Cancel);
        }

        private string _smartStoreNavigateUri;
        public string SmartStoreNavigateUri
        {
            get => _smartStoreNavigateUri;
            set => _smartStoreNavigateUri = value;
        }

        /// <summary>
        /// True with the empty list made in the constructor; a single missing id such as ["A"]
        /// makes it false.
        /// </summary>
        public bool CanUpgradeAll => this.MissingDeviceIds.Count == 0;

        private List<IPortalObject> _upgradeableDevices;
        public List<IPortalObject> UpgradeableDevices
        {
            get => _upgradeableDevices;
            set => _upgradeableDevices = value;
        }

        /// <summary>
        /// Distinct device ids of the upgradeable objects, so devices with ids A, A, B give [A, B].
        /// </summary>
        public List<string> MissingUpgradeableDeviceIds => this.UpgradeableDevices.Select(v => v.DeviceId).Distinct().ToList();

        private List<string> _missingDeviceIds;
        public List<string> MissingDeviceIds
        {
            get => _missingDeviceIds;
            set => _missingDeviceIds = value;
        }

        private readonly ICommand _upgradeAllCommand;
        public ICommand UpgradeAllCommand => _upgradeAllCommand;

        private readonly ICommand _cancelCommand;
        public ICommand CancelCommand => _cancelCommand;

        private void UpgradeAll()
        {
            foreach (var upgradeableDevice in this.UpgradeableDevices)
            {
                this._upgradeDeviceService.UpgradeToLatest(upgradeableDevice);
            }

            this.RaiseCloseRequest(true);
        }

        private void Cancel()
        {
            this.RaiseCloseRequest(false);
        }
    }
}

/*
 * Checks portal objects and unknown device ids for missing devices. When any exist, it shows a
 * dialog that lists upgradeable devices separately from those with no upgrade. The device service
 * finds the missing objects, the upgrade service sorts them, and the visualizer service shows the
 * view model built from the result. If the dialog is not confirmed, the method throws a
 * DeviceMissingException that carries every missing id, so the caller's operation stops there.
 */
namespace TelriRa.AutomationPortal.Devices.Private
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;

    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Devices;
    using TelriRa.AutomationPortal.DeviceVersionSelection;
    using TelriRa.AutomationPortal.Exceptions;
    using TelriRa.AutomationPortal.Packages;
    using TelriRa.AutomationPortal.Project.Private.ViewModels;
    using TelriRa.AutomationPortal.Texts;

    using Cinch;

    /// <inheritdoc />
    [Export(typeof(IMissingDevicesService))]
    internal class MissingDevicesService : IMissingDevicesService
    {
        private readonly IDeviceService deviceService;

        private readonly IUpgradeDeviceService deviceUpgradeService;

        private readonly IUIVisualizerService uiVisualizerService;
        
        private readonly IStoreService storeService;

        /// <inheritdoc />
        [ImportingConstructor]
        public MissingDevicesService(IDeviceService deviceService, IUpgradeDeviceService deviceUpgradeService, IUIVisualizerService uiVisualizerService, IStoreService storeService)
        {
            this.deviceService = deviceService;
            this.uiVisualizerService = uiVisualizerService;
            this.deviceUpgradeService = deviceUpgradeService;
            this.storeService = storeService;
        }

        /// <inheritdoc />
        /// <remarks>
        /// Works in 2 steps.
        /// 1. Use the deviceService to ask for missing devices.
        /// 2. With unknownDeviceIds from the first step, use the UpgradeMissingDevicesViewModel to ask for device upgrades.
        ///    The result from first step will populate the UpgradeMissingDevicesViewModel.
        /// </remarks>
        public void HandleMissingDevices(
            IEnumerable<IPortalObject> portalObjects,
            List<string> unknownDeviceIds)
        {
            // Objects with a null DeviceId are filtered out before the query, so they are never
            // reported as missing.
            List<IPortalObject> missingDevices = this.deviceService.GetMissingDevices(
                portalObjects.Where(b => b.DeviceId != null).ToArray()).ToList();

            // Was missing something in the store?
            if (!missingDevices.Any() && !unknownDeviceIds.Any())
            {
                // No missing devices found.
                return;
            }

            // CanBeUpgradedToLatestVersion is called here and again below for each missing object.
            // The two lists split missingDevices between them.
            var opm = new UpgradeMissingDevicesViewModel(this.deviceUpgradeService, this.storeService)
                          {
                              UpgradeableDevices = missingDevices.Where(
                                  p => this.deviceUpgradeService.CanBeUpgradedToLatestVersion(p)).ToList(),
                          };

            // Ids of objects that cannot be upgraded are merged with the unknown ids. For example,
            // non-upgradeable [A, B] and unknown [B, C] give [A, B, C].
            var devicesWithNoUpgrade = missingDevices.Where(
                    p => !this.deviceUpgradeService.CanBeUpgradedToLatestVersion(p)).Select(m => m.DeviceId)
                .Union(unknownDeviceIds).Distinct().ToList();

            opm.MissingDeviceIds = devicesWithNoUpgrade;

            // The dialog's view model is looked up by the view model's type name.
            bool? result = this.uiVisualizerService.ShowDialog(nameof(UpgradeMissingDevicesViewModel), opm);

            // Both false and null count as refusal, so the method returns normally only on an
            // explicit true.
            if (result != true)
            {
                // User does not want to save with missing devices.
                var deviceMissingException = new DeviceMissingException(
                    $"{string.Format(PortalTexts.HandleMissingDevices_Exception, this.storeService.StoreHomePageUrl)}",
                    null);
                // Unlike the dialog's MissingDeviceIds, this set also holds the upgradeable
                // devices, so every missing and unknown id is reported.
                deviceMissingException.MissingDeviceIds = missingDevices
                    .Select(b => b.DeviceId).Union(unknownDeviceIds).Distinct().ToArray();
                throw deviceMissingException;
            }
        }
    }
}

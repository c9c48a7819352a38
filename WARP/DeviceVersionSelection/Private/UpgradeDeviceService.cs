/*
 * Finds the devices a portal object may switch to and moves the object onto one of them.
 * Candidates come from the device service: devices whose name equals the base name of the object's
 * device id, or that list that base name in their upgrades. Upgrade runs the mutator before and
 * after the device swap, reconciles bill-of-material properties, flags a rebuild and refreshes the
 * newer-version flag via UpdatesExist. The dialog entry point hands this service to a view model,
 * which calls Upgrade when the user confirms a different version.
 */
using TelriRa.AutomationPortal.Api.Bom;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Selection;
using TelriRa.AutomationPortal.Data;
using Cinch;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace TelriRa.AutomationPortal.DeviceVersionSelection.Private
{
    [Export(typeof(IUpgradeDeviceService))]
    internal class UpgradeDeviceService : IUpgradeDeviceService
    {
        /// <summary>Separates name and version in a device id (<see cref="Device.Id"/>).</summary>
        private const char DeviceIdSeparator = '|';

        private readonly IDeviceService deviceService;
        private readonly IUIVisualizerService visualizerService;
        private readonly IWorkSpaceSelectionService workSpaceSelectionService;
        private readonly IPortalObjectMutatorService portalObjectMutatorService;

        [ImportingConstructor]
        public UpgradeDeviceService(IDeviceService deviceService, IUIVisualizerService visualizerService, IWorkSpaceSelectionService workSpaceSelectionService, IPortalObjectMutatorService portalObjectMutatorService)
        {
            this.deviceService = deviceService;
            this.portalObjectMutatorService = portalObjectMutatorService;
            this.visualizerService = visualizerService;
            this.workSpaceSelectionService = workSpaceSelectionService;
        }

        public List<IDevice> GetAvailableVersions(IPortalObject portalObject)
        {
            // Only the last separator splits name from version, so "Valve|2.1" gives the base name
            // "Valve"; an id with no separator is used whole as the base name.
            var versionSeparator = portalObject.DeviceId.LastIndexOf(DeviceIdSeparator);
            var baseDeviceName = versionSeparator < 0 ? portalObject.DeviceId : portalObject.DeviceId.Substring(0, versionSeparator);

            // Both devices of the same name and devices declaring an upgrade from it match, so the
            // list can contain the object's current version as well.
            var availableVersions = deviceService.GetAll()
            .Where(device => device.Name == baseDeviceName || device.Upgrades.Contains(baseDeviceName))
            .ToList();

            return availableVersions;
        }

        public void Upgrade(IPortalObject portalObject, IDevice device)
        {
            if (portalObject is IDevicePortalObject devicePortalObject)
            {
                var keyPart = device.RelativeDataTemplateKey;
                devicePortalObject.RelativeDataTemplateKey = keyPart;
            }

            // The mutator is called with true before the device changes and with false after it,
            // so these calls must stay on either side of the assignment; each is waited on
            // synchronously.
            portalObjectMutatorService.MutateOnVersionChangeAsync(portalObject, true).GetAwaiter().GetResult();

            portalObject.Device = deviceService.Get(device.Id, true);

            portalObjectMutatorService.MutateOnVersionChangeAsync(portalObject, false).GetAwaiter().GetResult();

            var newProperties = device.Properties;

            var bomItemContainer = portalObject as IBomItemContainer;

            if (bomItemContainer != null)
            {
                // Only names are compared: with old A, B, Ext (external) and new B, C, A is
                // removed, Ext is kept, the existing B stays as it was and C is added.
                var obsoleteProperties = bomItemContainer.Properties
                    .Where(bi => newProperties
                        .All(prop => prop.Name != bi.Name));

                // Materialised before removing, because the lazy query enumerates the same
                // Properties collection that Remove changes; addedProperties is materialised for
                // the same reason.
                var removedProperties = obsoleteProperties.Where(prop => !prop.IsExternalProperty).ToList();

                var addedProperties = newProperties.Where(prop => bomItemContainer.Properties.All(bi => bi.Name != prop.Name)).ToList();

                removedProperties.ForEach(bi => bomItemContainer.Properties.Remove(bi));

                bomItemContainer.Properties.AddRange(addedProperties);
            }

            if (portalObject is IBuildable buildable)
            {
                buildable.IsBuildRequired = true;
            }

            // Recomputed from the newly assigned Device, so it turns false once no candidate has a
            // higher parsable version.
            portalObject.NewerDeviceVersionExists = UpdatesExist(portalObject);
        }

        public bool CanBeUpgradedToLatestVersion(IPortalObject portalObject)
        {
            if (portalObject is null)
            {
                return false;
            }

            var versionPart = portalObject.DeviceId;
            if (versionPart is null)
            {
                return false;
            }

            var availableVersions = GetAvailableVersions(portalObject);
            // Takes the text after the last separator; with no separator LastIndexOf gives -1, so
            // the whole id is parsed.
            var versionString = portalObject.DeviceId.Substring(portalObject.DeviceId.LastIndexOf(DeviceIdSeparator) + 1);
            if (versionString is null)
            {
                versionString = "";
            }

            if (!Version.TryParse(versionString, out var currentVersion))
            {
                return false;
            }

            // Candidates whose version string does not parse are skipped rather than failing the
            // check.
            return availableVersions
                .Where(x => Version.TryParse(x.Version, out var v) && v > currentVersion).ToList().Any();
        }

        public bool UpdatesExist(IPortalObject portalObject)
        {
            // Unlike CanBeUpgradedToLatestVersion, this reads name and version from the assigned
            // Device instead of splitting DeviceId, and it returns at the first newer candidate.
            if (!Version.TryParse(portalObject.Device.Version, out var currentVersion))
            {
                return false;
            }

            foreach (var device in deviceService.GetAll())
            {
                if (device.Name != portalObject.Device.Name && !device.Upgrades.Contains(portalObject.Device.Name))
                {
                    continue;
                }

                if (!Version.TryParse(device.Version, out var version))
                {
                    continue;
                }

                if (version > currentVersion)
                {
                    return true;
                }
            }

            return false;
        }

        public void UpgradeToLatest(IPortalObject portalObject)
        {
            var versions = GetAvailableVersions(portalObject);
            // Unparsable versions map to null, which the default comparer ranks below any Version,
            // so descending order puts parsable ones first; 1.10 beats 1.9 numerically, unlike a
            // string sort.
            var latest = versions.OrderByDescending(x => Version.TryParse(x.Version, out var v) ? v : null).FirstOrDefault();
            if (latest != null)
            {
                Upgrade(portalObject, latest);
            }
        }

        public void ShowUpgradeVersionDialog(IPortalObject portalObject)
        {
            var viewModel = new ViewModels.DeviceVersionSelectionViewModel(this, portalObject);

            // The dialog is looked up by the view model's class name, which matches the key
            // registered on DeviceVersionSelectionView.
            visualizerService.ShowDialog(nameof(ViewModels.DeviceVersionSelectionViewModel), viewModel);

            // Runs after the modal dialog closes, whether or not a version was applied.
            workSpaceSelectionService?.UpdateSelection(portalObject);
        }
    }
}

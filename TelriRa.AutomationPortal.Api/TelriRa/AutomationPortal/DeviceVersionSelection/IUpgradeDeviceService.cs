/*
 * Declares device-version upgrades for a portal object: list available versions, upgrade to a
 * chosen device or the latest, check whether updates exist or a latest upgrade is possible, and
 * show a dialog.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.DeviceVersionSelection
{
    public interface IUpgradeDeviceService
    {
        List<IDevice> GetAvailableVersions(IPortalObject portalObject);

        void Upgrade(IPortalObject portalObject, IDevice device);

        bool CanBeUpgradedToLatestVersion(IPortalObject portalObject);

        bool UpdatesExist(IPortalObject portalObject);

        void UpgradeToLatest(IPortalObject portalObject);

        void ShowUpgradeVersionDialog(IPortalObject portalObject);
    }
}

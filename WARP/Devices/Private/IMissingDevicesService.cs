/*
 * Declares handling of portal objects whose devices are unknown, together with the list of unknown
 * device ids.
 */
using TelriRa.AutomationPortal.Api.Data;
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Devices.Private
{
    internal interface IMissingDevicesService
    {
        void HandleMissingDevices(IEnumerable<IPortalObject> unknownPortalObjects, List<string> unknownDeviceIds);
    }
}

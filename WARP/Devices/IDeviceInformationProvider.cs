/*
 * Declares one void operation that adds contextual information for a device, so any result is a
 * side effect of the call.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Menu;
using JetBrains.Annotations;

namespace TelriRa.AutomationPortal.Devices
{
    public interface IDeviceInformationProvider
    {
        void AddContextualInformation(IDevice device);
    }
}

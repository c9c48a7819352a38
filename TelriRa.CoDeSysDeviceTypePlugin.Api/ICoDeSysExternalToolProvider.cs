/*
 * Narrows IExternalToolProvider with a Provide method that returns a CoDeSysExternalTool for the
 * given arguments.
 */
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    public interface ICoDeSysExternalToolProvider : IExternalToolProvider
    {
        CoDeSysExternalTool Provide(IExternalToolArgs args);
    }
}

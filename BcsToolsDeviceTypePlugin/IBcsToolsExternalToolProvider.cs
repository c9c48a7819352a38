/*
 * Hides the inherited Provide with a version typed to return BcsToolsExternalTool.
 */
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;

namespace TelriRa.BcsToolsDeviceTypePlugin
{
    public interface IBcsToolsExternalToolProvider : IExternalToolProvider
    {
        new BcsToolsExternalTool Provide(IExternalToolArgs args);
    }
}

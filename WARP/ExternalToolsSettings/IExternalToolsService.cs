/*
 * Declares one operation that shows the external tools settings.
 */
using TelriRa.AutomationPortal.Api.AutomationSolution;

namespace TelriRa.AutomationPortal.ExternalToolsSettings
{
    internal interface IExternalToolsService
    {
        void ShowExternalToolsSettings();
    }
}

/*
 * Declares recording whether one tool window type is open.
 */
namespace TelriRa.AutomationPortal.Main.Private.Services
{
    internal interface IDockingToolWindowStateConfigurationService
    {
        void UpdateState(ToolWindowType toolWindowType, bool isOpen);
    }
}

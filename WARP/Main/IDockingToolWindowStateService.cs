/*
 * Reports whether each of seven tool windows is open, one property per window, and raises
 * ToolWindowStateChanged; ToolWindowType names the same seven windows.
 */
using System;

namespace TelriRa.AutomationPortal.Main
{
    public interface IDockingToolWindowStateService
    {
        event EventHandler<ToolWindowStateEventArgs> ToolWindowStateChanged;

        bool IsProjectExplorerOpen { get; }

        bool IsProductCatalogOpen { get; }

        bool IsPropertyGridOpen { get; }

        bool IsScanNetworkOpen { get; }

        bool IsMessagesOpen { get; }

        bool IsVariablesOpen { get; }

        bool IsRestorePointsOpen { get; }
    }

    /// <summary>
    /// Variables comes before Messages here, unlike the property order above, so code using numeric
    /// values must follow this enum.
    /// </summary>
    public enum ToolWindowType
    {
        ProjectExplorer,
        ProductCatalog,
        PropertyGrid,
        ScanNetwork,
        Variables,
        Messages,
        RestorePoints
    }
}

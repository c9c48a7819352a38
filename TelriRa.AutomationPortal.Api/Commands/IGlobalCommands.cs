/*
 * Exposes the application-wide commands, from file and edit actions to tool-window toggles and the
 * package browser. Each one is a composite command, so several components can register their own
 * handlers under one shared entry, such as Save.
 */
namespace TelriRa.AutomationPortal.Api.Commands
{
    public interface IGlobalCommands
    {
        ICompositeCommand New { get; }

        ICompositeCommand Open { get; }

        ICompositeCommand Save { get; }

        ICompositeCommand SaveAs { get; }

        ICompositeCommand Close { get; }

        ICompositeCommand Exit { get; }

        ICompositeCommand Undo { get; }

        ICompositeCommand Redo { get; }

        ICompositeCommand Help { get; }

        ICompositeCommand Copy { get; }

        ICompositeCommand Paste { get; }

        ICompositeCommand Delete { get; }

        ICompositeCommand ProductCatalogToolState { get; }

        ICompositeCommand ProjectExplorerToolState { get; }

        ICompositeCommand PropertyGridToolState { get; }

        ICompositeCommand ScanNetworkToolState { get; }

        ICompositeCommand VariablesToolState { get; }

        ICompositeCommand RestorePointsToolState { get; }

        ICompositeCommand OpenPackageBrowser { get; }
    }
}

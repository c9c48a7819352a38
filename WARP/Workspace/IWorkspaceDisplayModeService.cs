/*
 * Exposes the workspace display mode, a toggle between modes and a change event.
 */
using System;

namespace TelriRa.AutomationPortal.Workspace
{
    public interface IWorkspaceDisplayModeService
    {
        event EventHandler<DisplayModeEventArgs> ModeChanged;

        DisplayMode Mode { get; }

        void ToggleMode();
    }
}

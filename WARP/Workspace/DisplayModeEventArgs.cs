/*
 * Event data holding one DisplayMode, set once in the constructor.
 */
using System;

namespace TelriRa.AutomationPortal.Workspace
{
    public class DisplayModeEventArgs : EventArgs
    {
        public DisplayModeEventArgs(DisplayMode mode)
        {
            Mode = mode;
        }

        public DisplayMode Mode { get; }
    }
}

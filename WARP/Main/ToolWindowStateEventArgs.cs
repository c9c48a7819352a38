/*
 * Carries the ToolWindowType of a tool window through an event; the constructor sets it once, and
 * the private setter keeps it read-only to handlers.
 */
using System;

namespace TelriRa.AutomationPortal.Main
{
    public class ToolWindowStateEventArgs : EventArgs
    {
        private ToolWindowType mToolWindowType;

        public ToolWindowStateEventArgs(ToolWindowType toolWindowType)
        {
            this.ToolWindowType = toolWindowType;
        }

        public ToolWindowType ToolWindowType
        {
            get => mToolWindowType;
            private set => mToolWindowType = value;
        }
    }
}

/*
 * Carries a progress value and a WPF taskbar progress state to event handlers.
 */
using System;
using System.Windows.Shell;

namespace TelriRa.AutomationPortal.Api.Progress
{
    public class TaskbarProgressEventArgs : EventArgs
    {
        public double Progress { get; set; }
        public TaskbarItemProgressState State { get; set; }
    }
}

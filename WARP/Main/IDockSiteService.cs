/*
 * Declares control of the docking layout: saving and loading it by default or at a given path,
 * loading the default layout, opening tool windows by title, and events when windows open or
 * close.
 */
using ActiproSoftware.Windows.Controls.Docking;
using System;

namespace TelriRa.AutomationPortal.Main
{
    public interface IDockSiteService
    {
        event EventHandler<DockingWindowEventArgs> WindowOpened;
        event EventHandler<DockingWindowEventArgs> WindowClosed;

        void SaveLayout();
        void LoadLayout();

        void SaveLayout(string layoutPath);
        void LoadLayout(string layoutPath);
        void LoadDefaultLayout();

        void OpenToolWindow(string toolWindowTitle);
    }
}

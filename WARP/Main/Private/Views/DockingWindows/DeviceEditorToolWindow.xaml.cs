/*
 * MEF-exported docking tool window that wraps the device editor view and reuses that view's data
 * context.
 */
#region Using

using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using TelriRa.AutomationPortal.DeviceEditor.Views;
using TelriRa.AutomationPortal.SolutionEditor.Views;

#endregion

namespace TelriRa.AutomationPortal.Main.Private.Views.DockingWindows
{
    [Export]
    internal partial class DeviceEditorToolWindow

    {

        public DeviceEditorToolWindow()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which assigns the named child view read here.
            this.DataContext = m_DeviceEditorView.DataContext;
        }
    }
}

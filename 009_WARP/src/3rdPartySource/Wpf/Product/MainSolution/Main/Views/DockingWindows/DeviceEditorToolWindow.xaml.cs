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
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", 
        Justification = "Field m_DeviceEditorView is used by XAML")]
        internal DeviceEditorView m_DeviceEditorView;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields",
        Justification = "Field m_SolutionEditorView is used by XAML")]
        internal SolutionEditorView m_SolutionEditorView;
        public DeviceEditorToolWindow()
        {
            InitializeComponent();
            this.DataContext = m_DeviceEditorView.DataContext;
        }
    }
}

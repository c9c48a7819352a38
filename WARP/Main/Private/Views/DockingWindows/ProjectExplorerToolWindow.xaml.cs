/*
 * MEF-exported docking tool window wrapping the project explorer view and sharing its data
 * context, plus a helper that names a given docking window after this class.
 */
#region Using

using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using ActiproSoftware.Windows.Controls.Docking;
using TelriRa.AutomationPortal.ProjectExplorer.Views;

#endregion

namespace TelriRa.AutomationPortal.Main.Private.Views.DockingWindows
{
    [Export]
    internal partial class ProjectExplorerToolWindow

    {
        public ProjectExplorerToolWindow()
        {
            InitializeComponent();
            this.DataContext = m_ProjectExplorerView.DataContext;
        }

        public void RenameWindow(DockingWindow window)
        {
            // The name comes from the runtime type, so here it is "ProjectExplorerToolWindow".
            window.Name = this.GetType().Name;
        }
    }
}

/*
 * MEF-exported docking window wrapping the workspace designer view, taking over that view's data
 * context once its XAML has loaded.
 */
#region Using

using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using TelriRa.AutomationPortal.Workspace.Views;

#endregion

namespace TelriRa.AutomationPortal.Main.Private.Views.DockingWindows
{
    [Export]
    internal partial class WorkspaceWindow

    {

        public WorkspaceWindow()

        {
            InitializeComponent();
            this.DataContext = m_WorkSpaceDesignerView.DataContext;
        }
    }
}

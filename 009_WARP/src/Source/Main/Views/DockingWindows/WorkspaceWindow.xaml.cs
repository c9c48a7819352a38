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
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", 
        Justification = "Field m_WorkSpaceDesignerView is used by XAML")]
        internal WorkspaceDesignerView m_WorkSpaceDesignerView;

        public WorkspaceWindow()

        {
            InitializeComponent();
            this.DataContext = m_WorkSpaceDesignerView.DataContext;
        }
    }
}

using System.Windows;
using System.Windows.Automation.Peers;
using TelriRa.AutomationPortal.Api.Workspace.ViewModels;

namespace TelriRa.AutomationPortal.Workspace.Private.Controls
{
    /// <summary>
    /// Provide user interface (UI) automation for the WorkspaceDesignerItem control type.
    /// </summary>
    /// <remarks>
    /// UI Automation presents a uniform interface to accessibility and test applications,
    /// so that their accessibility and testing tools can access the filter's UI in a standardized,
    /// Microsoft Windows-based way. UIAutomation is used by accessibility, test, and other kinds
    /// of tools to monitor the UI and programmatically make changes to the UI through standard
    /// automation interfaces.
    /// </remarks>
    public class WorkspaceDesignerItemAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceDesignerItemAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">A <see cref="WorkspaceDesignerItem" /> that is the owner of this peer object.</param>
        public WorkspaceDesignerItemAutomationPeer(WorkspaceDesignerItem owner)
            : base(owner)
        {
        }

        /// <inheritdoc />
        protected override string GetClassNameCore()
        {
            // Fixed class name reported to UI Automation clients, independent of the CLR type
            // name.
            return "WorkspaceDesignerItem";
        }

        /// <inheritdoc />
        protected override string GetAutomationIdCore()
        {
            var source = Owner as WorkspaceDesignerItem;
            var devideViewModel = source?.DataContext as IWorkSpaceDesignerItemViewModel;
            var deviceName = devideViewModel?.PortalObject.Name;
            // Automation Id is "[WorkspaceItem] " plus the device name, e.g. "[WorkspaceItem]
            // Pump". A missing owner, view model or name yields an empty string, never the prefix
            // alone.
            return string.IsNullOrEmpty(deviceName) ? string.Empty : "[WorkspaceItem] " + deviceName;
        }
    }
}

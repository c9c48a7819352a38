/*
 * Data for one context menu entry: its name, image, header text, command and the portal object
 * used as the command's context.
 */
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    public class ContextMenuItemViewModel
    {
        public string CommandName { get; set; }
        public string ImageSource { get; set; }
        public string Header { get; set; }
        public ICommand Command { get; set; }

        /// Command execution context
        public IPortalObject Context { get; set; }
    }
}

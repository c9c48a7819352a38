/*
 * Describes an external tool entry by name and icon, with an asynchronous command to open it.
 */
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    internal interface IExternalToolViewModel
    {
        string Name { get; }

        IAsyncCommand OpenToolCommand { get; }

        string IconImageSource { get; }
    }
}

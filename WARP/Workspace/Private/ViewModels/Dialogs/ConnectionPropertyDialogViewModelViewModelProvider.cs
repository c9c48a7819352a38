/*
 * Exported through MEF as the IConnectionPropertyDialogViewModelProvider, it hands out a new
 * ConnectionPropertyDialogViewModel on each request.
 */
using System.ComponentModel.Composition;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels.Dialogs
{
    [Export(typeof(IConnectionPropertyDialogViewModelProvider))]
    internal class ConnectionPropertyDialogViewModelViewModelProvider : IConnectionPropertyDialogViewModelProvider
    {
        /// <summary>
        /// This is an explicit interface implementation, so Provide is reachable only through the
        /// interface, and each call returns a fresh instance.
        /// </summary>
        ConnectionPropertyDialogViewModel IConnectionPropertyDialogViewModelProvider.Provide()
        {
            return new ConnectionPropertyDialogViewModel();
        }
    }
}

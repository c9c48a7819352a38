namespace TelriRa.AutomationPortal.Workspace.Private.Services
{
    using System.ComponentModel.Composition;

    using TelriRa.AutomationPortal.Api.Notifications;

    using Cinch;

    /// <summary>
    /// Service for showing message boxes to the user.
    /// </summary>
    [Export(typeof(IPortalMessageBoxService))]
    internal class PortalMessageBoxService : IPortalMessageBoxService
    {
        /// <summary>
        /// The message box service interface, used for dependency injection.
        /// </summary>
        private readonly IMessageBoxService messageBoxService;

        /// <summary>
        /// Initializes a new instance of the <see cref="PortalMessageBoxService"/> class.
        /// </summary>
        /// <param name="messageBoxService">The <see cref="IMessageBoxService"/> interface.</param>
        [ImportingConstructor]
        public PortalMessageBoxService(IMessageBoxService messageBoxService)
        {
            this.messageBoxService = messageBoxService;
        }

        /// <inheritdoc/>
        bool IPortalMessageBoxService.ShowInformation(string header, string message)
        {
            // ShowOkCancel takes the message before the caption, so the order is swapped from this
            // method's (header, message) parameters.
            var msg = this.messageBoxService.ShowOkCancel(message, header, CustomDialogIcons.Information);
            // Only OK returns true; Cancel or any other result returns false, so callers can treat
            // false as a decline.
            return msg == CustomDialogResults.OK;
        }

        /// <inheritdoc/>
        bool IPortalMessageBoxService.ShowWarning(string header, string message)
        {
            var msg = this.messageBoxService.ShowOkCancel(message, header, CustomDialogIcons.Warning);
            return msg == CustomDialogResults.OK;
        }

        /// <inheritdoc/>
        bool IPortalMessageBoxService.ShowError(string header, string message)
        {
            // Errors use the Exclamation icon, and the user can still choose OK or Cancel.
            var msg = this.messageBoxService.ShowOkCancel(message, header, CustomDialogIcons.Exclamation);
            return msg == CustomDialogResults.OK;
        }
    }
}

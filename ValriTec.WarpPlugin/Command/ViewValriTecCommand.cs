/*
 * Opens the cloud portal in an external browser for a cloud portal object and turns any failure
 * into an error notification. Execute ignores parameters that are not cloud portal objects,
 * matching CanExecute, and catches every exception from the browser service so none reaches the
 * caller.
 */
namespace TelriRa.ValriTec.WarpPlugin.Command
{
    using System;
    using System.Globalization;
    using System.Windows.Input;
    using TelriRa.ValriTec.WarpPlugin.Services;
    using TelriRa.ValriTec.WarpPlugin.Texts;
    using TelriRa.ValriTec.WarpPlugin.Utilities;
    using TelriRa.ValriTec.WarpPlugin.Workspace;
    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Issues;
    using TelriRa.AutomationPortal.Api.Notifications;

    /// <summary>
    /// Opens ValriTec in an external browser window.
    /// </summary>
    public sealed class ViewValriTecCommand : ICommand
    {
        private readonly Lazy<IValriTecBrowserService> valriTecBrowserService;
        private readonly Lazy<INotificationsService> notificationsService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewValriTecCommand"/> class.
        /// </summary>
        /// <param name="valriTecBrowserService">The browser service.</param>
        /// <param name="notificationsService">The notifications service.</param>
        public ViewValriTecCommand(Lazy<IValriTecBrowserService> valriTecBrowserService,
            Lazy<INotificationsService> notificationsService)
        {
            // Only the Lazy wrappers are checked for null; the services inside them are not
            // created here.
            Assert.IsNotNull(valriTecBrowserService, notificationsService);
            this.valriTecBrowserService = valriTecBrowserService;
            this.notificationsService = notificationsService;
        }

        private void HandleErrorMessageAndNotification(IPortalObject ixPortalObject,
            string exceptionText)
        {
            // The troubleshooting help always follows the message on its own line before the error
            // is posted under the View ValriTec header.
            exceptionText = exceptionText + Environment.NewLine + PluginTexts.TroubleshootingHelp;
            this.notificationsService.Value.Notify(ixPortalObject,
                PluginTexts.ViewValriTecErrorHeader,
                exceptionText,
                IssueType.Error);
        }

        /// <inheritdoc/>
        event EventHandler ICommand.CanExecuteChanged
        {
            // The add and remove accessors discard handlers, so the event is never raised and
            // subscribers are never told to query CanExecute again.
            add { }
            remove { }
        }

        /// <inheritdoc/>
        bool ICommand.CanExecute(object parameter)
        {
            return parameter is ICloudPortalObject;
        }

        /// <inheritdoc/>
        void ICommand.Execute(object parameter)
        {
            // A null or wrong-typed parameter returns silently without a notification, as there is
            // no portal object to report it against.
            if (!(parameter is ICloudPortalObject cloudPortalObject))
            {
                return;
            }

            try
            {
                this.valriTecBrowserService.Value.OpenExternalValriTec(
                    cloudPortalObject);
            }
            catch (Exception exception)
            {
                // CurrentCulture is used when the exception message is placed into the prefix
                // text.
                string errorMessage = string.Format(CultureInfo.CurrentCulture,
                    PluginTexts.ErrorPrefixText, exception.Message);
                HandleErrorMessageAndNotification(cloudPortalObject,
                    errorMessage);
            }
        }
    }
}

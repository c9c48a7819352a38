/*
 * Exported through MEF as a connection lifecycle handler, it builds a CloudConnectionObject
 * whenever at least one endpoint's portal object is a CloudPortalObject. Once a connection exists,
 * it validates it asynchronously and reports any failure as an error notification on the first
 * endpoint's portal object. The two Supports methods match on the CloudPortalObject full type name
 * and on the CloudConnectionObject type. The deleting and loading hooks do nothing.
 */
namespace TelriRa.ValriTec.WarpPlugin.Connection
{
    using System;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;

    using AutomationPortal.Api.Connection;
    using AutomationPortal.Api.Data;
    using AutomationPortal.Api.Notifications;
    using Utilities;
    using Workspace;
    using Texts;

    
    [Export(typeof(IConnectionLifecycleHandler))]
    internal sealed class CloudConnectionLifecycleHandler : IConnectionLifecycleHandler
    {
        private readonly ICloudConnectionValidator cloudConnectionValidator;

        private readonly INotificationsService notificationsService;

        [ImportingConstructor]
        public CloudConnectionLifecycleHandler(ICloudConnectionValidator cloudConnectionValidator, INotificationsService notificationsService)
        {
            Assert.IsNotNull(cloudConnectionValidator, notificationsService);
            this.cloudConnectionValidator = cloudConnectionValidator;
            this.notificationsService = notificationsService;

        }

        /// <summary>
        /// This is ordinal string equality against the namespace-qualified type name. A null or
        /// short name returns false.
        /// </summary>
        private static bool IsCloudConnectionType(string connectorType) => connectorType == typeof(CloudPortalObject).FullName;

        private void NotifyValidationError(IPortalObject portalObject, string reason)
        {
            // The troubleshooting help text is appended on its own line after the validator's
            // reason, so every error shows both.
            reason = reason + Environment.NewLine + PluginTexts.TroubleshootingHelp;

            notificationsService.Notify(portalObject, PluginTexts.CloudConnectionErrorHeader, reason, AutomationPortal.Api.Issues.IssueType.Error);
        }

        IConnectionObject IConnectionLifecycleHandler.Create(IConnector source, IConnector destination)
        {
            // A missing connector on either side yields null instead of throwing.
            if (source == null || destination == null)
            {
                return null;
            }

            // Only one side needs to be a cloud object. A cloud-to-PLC link passes this check; two
            // non-cloud objects return null.
            if (!(source.PortalObject is CloudPortalObject) && !(destination.PortalObject is CloudPortalObject))
            {
                return null;
            }

            // The source connector becomes First and the destination becomes Second. Each endpoint
            // keeps its connector name.
            return new CloudConnectionObject(
                new ConnectedObject(source.PortalObject, source.Name),
                new ConnectedObject(destination.PortalObject, destination.Name));
        }

        async Task<bool> IConnectionLifecycleHandler.OnCreatedAsync(IConnectionObject connection)
        {
            var (isOk, reason) = await cloudConnectionValidator.ValidateAsync(connection);

            if (!isOk)
            {
                // The notification is attached to the first endpoint only. If the connection or
                // First is null, no notification is sent, but false is still returned.
                IPortalObject portalObject = connection?.First?.PortalObject;
                if (portalObject != null)
                {
                    NotifyValidationError(portalObject, reason);
                }
            }

            return isOk;
        }

        void IConnectionLifecycleHandler.OnDeleting(IConnectionObject connection)
        {
        }

        /// <summary>
        /// A true result here only requires either connector type to be the cloud type.
        /// </summary>
        bool IConnectionLifecycleHandler.SupportsCreatingConnectionBetween(string sourceConnectorType, string destinationConnectorType) => IsCloudConnectionType(sourceConnectorType) || IsCloudConnectionType(destinationConnectorType);

        bool IConnectionLifecycleHandler.SupportsHandlingConnectionOfType(Type connectionType) => connectionType == typeof(CloudConnectionObject);

        public void OnLoading(IConnectionObject connection)
        {
        }
    }
}

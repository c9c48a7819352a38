/*
 * Creates the cloud authenticator that is attached to workspace objects implementing
 * ICloudPortalObject, and is exported through MEF. The host first calls ImplementOnBehalfOf with a
 * source type and then calls CreateAssociatedObject with an instance. That call picks an
 * authenticator by the device's parameters type and wraps it with the message and logging
 * services.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.Common.Messages;
using TelriRa.ValriTec.WarpPlugin.Core.Api.Authentication;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Logging;

namespace TelriRa.ValriTec.WarpPlugin.Authentication.AssociatedObjects
{
    [Export(typeof(IAssociatedObjectFactory))]
    public sealed class AssociatedCloudPortalObjectAuthenticatorFactory : IAssociatedObjectFactory
    {
        /// <summary>
        /// These dependencies are resolved only when CreateAssociatedObject first reads .Value, not
        /// when MEF constructs the factory.
        /// </summary>
        private readonly Lazy<IAuthenticatorProvider> authenticatorProvider;
        private readonly Lazy<IMessageService> messageService;
        private readonly Lazy<ILoggerFacade> loggerFacade;

        [ImportingConstructor]
        public AssociatedCloudPortalObjectAuthenticatorFactory(
            Lazy<IAuthenticatorProvider> authenticatorProvider,
            Lazy<IMessageService> messageService,
            Lazy<ILoggerFacade> loggerFacade)
        {
            this.authenticatorProvider = authenticatorProvider;
            this.messageService = messageService;
            this.loggerFacade = loggerFacade;
        }

        Type IAssociatedObjectFactory.ServiceType
        {
            get { return typeof(ICloudAuthenticator); }
        }

        /// <summary>
        /// This accepts ICloudPortalObject itself and any type that implements or derives from it.
        /// </summary>
        bool IAssociatedObjectFactory.ImplementOnBehalfOf(Type sourceType)
        {
            return typeof(ValriTec.WarpPlugin.Workspace.ICloudPortalObject).IsAssignableFrom(sourceType);
        }

        object IAssociatedObjectFactory.CreateAssociatedObject(IIdentifiable sourceObject)
        {
            var cloudPortalObject = sourceObject as ValriTec.WarpPlugin.Workspace.ICloudPortalObject;

            // When the source is not a cloud portal object, or its Device is not a CloudDevice,
            // nothing is attached.
            if (cloudPortalObject == null ||
                !(cloudPortalObject.Device is ValriTec.WarpPlugin.Device.CloudDevice cloudDevice)) return null;
            
            var authenticator = this.authenticatorProvider.Value.Provide(cloudDevice.ValriTecParametersType);

            // When the provider has no authenticator for this parameters type, no associated
            // object is created.
            if (authenticator == null) return null;

            return new AssociatedCloudPortalObjectAuthenticator(
                cloudPortalObject,
                authenticator,
                this.messageService.Value,
                this.loggerFacade.Value);
        }
    }
}

/*
 * Lets the portal attach external-tool support to a device: it is exported through MEF as an
 * associated-object factory, reports ISupportsExternalTools as the service it provides, and
 * answers for any type marked with FlagSupportsNeoDeviceExternalToolsAttribute. Each created
 * object wraps the given context and reuses this factory's three injected services.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.CommonSystemServices.IO;
using TelriRa.IxDeviceTypePlugin.Api;

namespace TelriRa.IxDeviceTypePlugin.EditorSupport
{
    /// <summary>
    /// Implement the factory for <see cref="SupportsNeoDeviceExternalTools"/>.
    /// </summary>
    [Export(typeof(IAssociatedObjectFactory))]
    internal sealed class SupportsNeoDeviceExternalToolsAssociatedObjectFactory : IAssociatedObjectFactory
    {
        private readonly IFileService _fileService;
        private readonly IProjectPropertiesService _projectPropertiesService;
        private readonly IIxApiService _ixService;

        /// <summary>
        /// MEF builds the factory through this constructor and supplies the three services from its
        /// exports.
        /// </summary>
        [ImportingConstructor]
        public SupportsNeoDeviceExternalToolsAssociatedObjectFactory(IIxApiService ixService, IFileService fileService, IProjectPropertiesService projectPropertiesService)
        {
            _ixService = ixService;
            _fileService = fileService;
            _projectPropertiesService = projectPropertiesService;
        }

        Type IAssociatedObjectFactory.ServiceType => typeof(ISupportsExternalTools);

        object IAssociatedObjectFactory.CreateAssociatedObject(IIdentifiable context)
        {
            // The cast throws InvalidCastException for a context that is not an IPortalObject; the
            // created object later also casts it to IIxBuildable.
            return new SupportsNeoDeviceExternalTools(_ixService, _fileService, _projectPropertiesService, (IPortalObject)context);
        }

        bool IAssociatedObjectFactory.ImplementOnBehalfOf(Type sourceType)
        {
            return SupportsExternalTools(sourceType);
        }
        
        /// <summary>
        /// Check if the device type support external tools.
        /// </summary>
        /// <param name="x">The type to check.</param>
        /// <returns>True if the device type support external tools. Otherwise false.</returns>
        private bool SupportsExternalTools(Type x)
        {
            // Passing true also counts the attribute when it sits on a base class.
            return x.GetCustomAttributes(typeof(FlagSupportsNeoDeviceExternalToolsAttribute), true).Any();
        }
    }
}

/*
 * Routes a deserialization request to the one imported provider that reports support for the given
 * application and project versions, and returns that provider's objects and messages unchanged.
 */
using TelriRa.AutomationPortal.Api.Serialization;
using System.Linq;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Data.Private.PortalObjectSerialization
{
    [Export(typeof(IPortalObjectDeserializationService))]
    internal sealed class PortalObjectDeserializationService : IPortalObjectDeserializationService
    {
        private readonly IEnumerable<IPortalObjectDeserializationProvider> _providers;

        [ImportingConstructor]
        public PortalObjectDeserializationService(
            [ImportMany] IEnumerable<IPortalObjectDeserializationProvider> providers)
        {
            _providers = providers;
        }

        public async Task<(IPortalObject[] portalObjects, IEnumerable<string> propertiesNotFound)> DeserializeAsync(
            Stream stream, Version applicationVersion, Version projectVersion)
        {
            // Single throws InvalidOperationException when no provider or more than one provider
            // matches the version pair, so the version ranges of different providers must not
            // overlap.
            return await _providers.Single(x => x.SupportsVersion(applicationVersion, projectVersion)).DeserializeAsync(stream);
        }
    }
}

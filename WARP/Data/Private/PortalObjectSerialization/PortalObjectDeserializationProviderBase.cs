/*
 * Base class for deserialization providers. Each subclass declares which application and project
 * version pairs it can read, and turns a stream into portal objects plus error messages, using the
 * injected extra-types serialization service.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Data.Private.PortalObjectSerialization
{
    internal abstract class PortalObjectDeserializationProviderBase : IPortalObjectDeserializationProvider
    {
        /// <summary>
        /// Set once by the constructor and available to subclasses for their DeserializeAsync work.
        /// </summary>
        protected readonly IExtraTypesImportingSerializationService _extraTypesImportingSerializationService;

        public abstract bool SupportsVersion(Version applicationVersion, Version projectVersion);
        public abstract Task<(Api.Data.IPortalObject[] portalObjects, IEnumerable<string> errors)> DeserializeAsync(System.IO.Stream stream);

        public PortalObjectDeserializationProviderBase(
            IExtraTypesImportingSerializationService extraTypesImportingSerializationId)
        {
            _extraTypesImportingSerializationService = extraTypesImportingSerializationId;
        }
    }
}

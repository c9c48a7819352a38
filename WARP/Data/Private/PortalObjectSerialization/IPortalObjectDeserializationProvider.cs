/*
 * Declares a version-specific deserializer: SupportsVersion lets a caller pick it for an
 * application and project version pair, and DeserializeAsync reads portal objects plus errors from
 * a stream.
 */
using TelriRa.AutomationPortal.Api.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Data.Private.PortalObjectSerialization
{
    internal interface IPortalObjectDeserializationProvider
    {
        bool SupportsVersion(Version applicationVersion, Version projectVersion);

        Task<(IPortalObject[] portalObjects, IEnumerable<string> errors)> DeserializeAsync(Stream stream);
    }
}

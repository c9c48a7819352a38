/*
 * Declares deserialization of portal objects from a stream for given application and project
 * versions, returning the objects with the properties not found.
 */
using TelriRa.AutomationPortal.Api.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Data.Private.PortalObjectSerialization
{
    internal interface IPortalObjectDeserializationService
    {
        Task<(IPortalObject[] portalObjects, IEnumerable<string> propertiesNotFound)> DeserializeAsync(Stream stream, Version applicationVersion, Version projectVersion);
    }
}

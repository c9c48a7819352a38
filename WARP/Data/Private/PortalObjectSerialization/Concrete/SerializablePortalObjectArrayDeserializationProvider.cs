/*
 * Reads project streams from version 1.13 onward as a SerializablePortalObjectArray wrapper. It
 * returns the contained portal objects together with messages for entries that failed to
 * deserialize. The class is exported to MEF as an IPortalObjectDeserializationProvider and
 * selected for projects whose version is at least 1.13.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.AutomationPortal.Serialization;

namespace TelriRa.AutomationPortal.Data.Private.PortalObjectSerialization.Concrete
{
    [Export(typeof(IPortalObjectDeserializationProvider))]
    internal sealed class SerializablePortalObjectArrayDeserializationProvider : PortalObjectDeserializationProviderBase
    {
        [ImportingConstructor]
        public SerializablePortalObjectArrayDeserializationProvider(IExtraTypesImportingSerializationService serializer)
            : base(serializer)
        {
        }

        public override bool SupportsVersion(Version applicationVersion, Version projectVersion)
        {
            // The application version is ignored. For example, 1.13 and 2.0 are accepted, while
            // 1.12 is not.
            return projectVersion >= new Version(1, 13);
        }

        public override async Task<(IPortalObject[] portalObjects, IEnumerable<string> errors)> DeserializeAsync(Stream stream)
        {
            var serializablePortalObjectArray = await _extraTypesImportingSerializationService.DeserializeAsync<SerializablePortalObjectArray>(stream);
            // GetErrors is an iterator, so the wrapper is walked only when the caller enumerates
            // the errors, not here.
            return (serializablePortalObjectArray.ToOriginalArray(), GetErrors(serializablePortalObjectArray));
        }

        private static IEnumerable<string> GetErrors(SerializablePortalObjectArray collection)
        {
            // The wrapper is enumerated as untyped entries because it can hold portal objects,
            // nulls or raw XmlNode arrays.
            var rawPortalObjects = collection as IEnumerable;
            foreach (var rawPortalObject in rawPortalObjects)
            {
                if (rawPortalObject is null || rawPortalObject is IPortalObject) // legacy format
                    continue;
                // Entries of any other type are skipped without producing an error.
                if (!(rawPortalObject is XmlNode[] nodes)) // as of 1.13, if a component can't be deserialized, an info node will be added with the exception message
                    continue;
                // Only the first node named exactly "Info" (the comparison is case-sensitive) is
                // used, and its InnerText becomes one message. An XmlNode array without such a
                // node yields no message.
                var infoNode = nodes.FirstOrDefault(node => node.Name == "Info");
                if (infoNode is null)
                    continue;
                yield return infoNode.InnerText;
            }
        }
    }
}

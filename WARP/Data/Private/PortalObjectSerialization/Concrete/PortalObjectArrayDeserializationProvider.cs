/*
 * Reads project streams saved before version 1.13 as a plain PortalObject array and reports no
 * per-object errors. The class is exported to MEF as an IPortalObjectDeserializationProvider. Its
 * version check and the one in SerializablePortalObjectArrayDeserializationProvider split project
 * versions at 1.13.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Serialization;

namespace TelriRa.AutomationPortal.Data.Private.PortalObjectSerialization.Concrete
{
    [Export(typeof(IPortalObjectDeserializationProvider))]
    internal sealed class PortalObjectArrayDeserializationProvider : PortalObjectDeserializationProviderBase
    {
        [ImportingConstructor]
        public PortalObjectArrayDeserializationProvider(IExtraTypesImportingSerializationService serializer)
            : base(serializer)
        {
        }

        public override bool SupportsVersion(System.Version applicationVersion, System.Version projectVersion)
        {
            // The application version is ignored. For example, project 1.12 gives true, while 1.13
            // or 1.13.2 gives false.
            return projectVersion < new System.Version(VersionConsts.VersionMajor, VersionConsts.VersionMinor);
        }

        public override async Task<(IPortalObject[] portalObjects, IEnumerable<string> errors)> DeserializeAsync(Stream stream)
        {
            var portalObjects = await _extraTypesImportingSerializationService.DeserializeAsync<PortalObject[]>(stream); // Deserialize as base class to ensure that derived types are not deserialized
            // This format has no per-object error nodes, so the error list is always empty.
            return (portalObjects, Enumerable.Empty<string>());
        }
    }

    /// <summary>
    /// This cutoff must stay in step with the literal Version(1, 13) in the serializable provider,
    /// or the two version ranges would overlap or leave a gap.
    /// </summary>
    internal class VersionConsts
    {
        public const int VersionMajor = 1;
        public const int VersionMinor = 13;
    }
}

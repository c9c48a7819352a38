/*
 * Checks, through the active application's compile context, whether an object's signature declares
 * any variable whose original type has a given name, compared without case.
 */
namespace TelriRa.CoDeSysPlugin.CrossReference
{
    using System;
    using System.Linq;

    using _3S.CoDeSys.Core.Objects;

    using static _3S.CoDeSys.Core.SystemInstances;

    internal partial class CrossReferenceService
    {
        /// <summary>
        /// Whether <paramref name="metaObject"/> declares a variable of the type named <paramref name="typeName"/>.
        /// </summary>
        private bool IsMetaObjectReferencedByTypeWithName(string typeName, IMetaObjectStub metaObject)
        {
            // The signature is looked up by the object's name, not by its identity.
            var signature = LanguageModelMgr.GetCompileContext(Engine.Projects.PrimaryProject.ActiveApplication).GetSignature(metaObject.Name);
            // A null signature gives false, and a variable with no original type never matches a
            // non-null name.
            return signature != null && signature.All.Any(x => string.Equals(x.OriginalType?.ToString(), typeName, StringComparison.OrdinalIgnoreCase));
        }
    }
}

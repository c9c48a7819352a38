/*
 * Finds the objects of the primary project that refer to a given object, and caches each answer by
 * that object's guid. The object list comes from the injected object manager. Each entry is turned
 * into a meta-object stub of the primary project and kept only if
 * IsMetaObjectReferencedByTypeWithName accepts its name. Device objects are then dropped.
 */
namespace TelriRa.CoDeSysPlugin.CrossReference
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows.Forms;

    using TelriRa.CoDeSysPlugin.Services.Objects;

    using _3S.CoDeSys.Core.LanguageModel;
    using _3S.CoDeSys.Core.Objects;
    using static _3S.CoDeSys.Core.SystemInstances;
    using _3S.CoDeSys.DeviceObject;

    [Export(typeof(ICrossReferenceService))]
    internal partial class CrossReferenceService : ICrossReferenceService
    {
        private readonly ICodesysObjectManager m_CodesysObjectManager;

        /// <summary>
        /// Holds one result per queried guid. A repeat call for the same guid returns the same
        /// array instance without scanning the project again.
        /// </summary>
        private readonly IDictionary<Guid, IMetaObjectStub[]> m_ReferenceCache = new Dictionary<Guid, IMetaObjectStub[]>();

        [ImportingConstructor]
        public CrossReferenceService(ICodesysObjectManager codesysObjectManager)
        {
            m_CodesysObjectManager = codesysObjectManager;
        }

        public IMetaObjectStub[] GetCrossReferences(IMetaObjectStub metaObject)
        {
            if (m_ReferenceCache.ContainsKey(metaObject.ObjectGuid))
            {
                return m_ReferenceCache[metaObject.ObjectGuid];
            }

            var references = m_CodesysObjectManager.GetAll()
                                .Select(x => ObjectMgr.GetMetaObjectStub(Engine.Projects.PrimaryProject.Handle, x.ObjectGuid))
                                .Where(x => this.IsMetaObjectReferencedByTypeWithName(x.Name, metaObject))
                                .Where(x => !typeof(IDeviceObject).IsAssignableFrom(x.ObjectType))
                                .ToArray();

            // Empty results are stored too, so a later call does not scan again.
            m_ReferenceCache[metaObject.ObjectGuid] = references;

            return references;
        }
    }
}

/*
 * Ties a modifiable meta object to a using block: Dispose commits it through the object manager,
 * so the edits are saved when the block ends. Object casts the payload to T and returns default
 * when no object was found, in which case Dispose does nothing.
 */
using TelriRa.CoDeSysPlugin.Services.Objects;
using _3S.CoDeSys.Core.Objects;

namespace TelriRa.CoDeSysPlugin.Services.Objects
{
    /// <summary>
    /// See <see cref="ICodesysObjectManager.EditObject{T}(string)"/>
    /// </summary>
    /// <typeparam name="T">The type of the object to edit.</typeparam>
    internal class EditObject<T> : IEditObject<T>
    {
        private readonly ICodesysObjectManager m_CodesysObjectManager;

        public EditObject(ICodesysObjectManager codesysObjectManager, IMetaObject metaObject)
        {
            m_CodesysObjectManager = codesysObjectManager;
            MetaObject = metaObject;
        }

        public IMetaObject MetaObject { get; }
        public T Object => MetaObject == null ? default(T) : (T)MetaObject.Object;

        public void Dispose()
        {
            if (MetaObject != null)
            {
                m_CodesysObjectManager.Commit(MetaObject);
            }
        }
    }
}

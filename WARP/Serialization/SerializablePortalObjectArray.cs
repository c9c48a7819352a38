using TelriRa.AutomationPortal.Api.Data;
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Serialization
{
    /// <summary>
    /// Sealed container of portal objects. The parameterless constructor serves for
    /// deserialization, and the other hands the given objects to the base.
    /// </summary>
    public sealed class SerializablePortalObjectArray : PersistanceContainer<IPortalObject>
    {
        ///<summary>Initializes a new instance of SerializablePortalObjectArray</summary>
        public SerializablePortalObjectArray()
        { }

        ///<summary>Initializes a new instance of SerializablePortalObjectArray</summary>
        public SerializablePortalObjectArray(IEnumerable<IPortalObject> objects) : base(objects)
        { }
    }
}

using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.Data
{
    /// <summary>
    /// Both lookups start from the given portal object. The second is limited to reference types.
    /// </summary>
    public interface INearestNeighbourService
    {
        /// <summary>
        /// returns types of devices
        /// </summary>
        IEnumerable<T> OfType<T>(IPortalObject portalObject);

        /// <summary>
        /// returns types of associated objects
        /// </summary>
        IEnumerable<TAssociatedObject> GetAssociated<TAssociatedObject>(IPortalObject portalObject) where TAssociatedObject : class;
    }
}

/*
 * Declares a cache of IO pins per portal object: Contains tests for an entry, GetIOPins reads it
 * and SetIOPins stores it.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;

namespace TelriRa.AutomationPortal.IOs
{
    public interface IAvailableIOPinCache
    {
        bool Contains(IPortalObject portalObject);

        IEnumerable<IIOPin> GetIOPins(IPortalObject portalObject);

        void SetIOPins(IPortalObject portalObject, IEnumerable<IIOPin> ioPins);
    }
}

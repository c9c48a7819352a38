using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Builder
{
    /// <summary>
    /// Gives the slaves of a master unique station numbers and checks them.
    /// </summary>
    public interface IStationNumberValidator
    {
        /// <summary>
        /// Called for a newly added connection so its slave gets a number no other slave of the
        /// master has.
        /// </summary>
        void SetValidStationNumber(IConnectionObject addedConnection);

        /// <summary>
        /// False when the station numbers of the buildable's slaves clash.
        /// </summary>
        bool AreStationNumbersValid(IPortalObject buildable);
    }
}

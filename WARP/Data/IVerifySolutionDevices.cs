/*
 * Declares checks of solution devices, either all at once or one solution object against its
 * product catalog device.
 */
using TelriRa.AutomationPortal.Api.AutomationSolution;

namespace TelriRa.AutomationPortal.Data
{
    public interface IVerifySolutionDevices
    {
        void VerifyAllDevices();
        void VerifyDeviceMatchesProductCatalogDevice(SolutionPortalObject solutionPortalObject);
    }
}

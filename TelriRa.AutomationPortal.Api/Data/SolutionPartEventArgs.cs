/*
 * Carries a solution part together with a device portal object to event handlers; both values are
 * set once by the constructor and are read-only afterwards.
 */
using TelriRa.AutomationPortal.Api.AutomationSolution;
using System.Windows;

namespace TelriRa.AutomationPortal.Api.Data
{
    public class SolutionPartEventArgs
    {
        public SolutionPart SolutionPart { get; private set; }
        public IDevicePortalObject DevicePortalObject { get; private set; }

        public SolutionPartEventArgs(SolutionPart solutionPart, IDevicePortalObject devicePortalObject)
        {
            SolutionPart = solutionPart;
            DevicePortalObject = devicePortalObject;
        }
    }
}

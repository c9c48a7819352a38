/*
 * Declares how target devices are found and chosen for a solution: checking that required targets
 * are available, listing candidates for a source device, picking one from a list, and mapping
 * parts to targets.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Solutions
{
    public interface ISolutionPartTargetSelectorService
    {
        bool HasAllRequiredAvailableTargets(ISolution solution, IDevicePortalObject device);
        IEnumerable<IDevicePortalObject> GetAvailableTargets(ISolution solution, IDevicePortalObject source);
        IDevicePortalObject SelectTarget(ISolution solution, IList<IDevicePortalObject> devices);
        Dictionary<ISolutionPart, IDevicePortalObject> SelectTargets(ISolution solution, IEnumerable<ISolutionPart> solutionParts, IDevicePortalObject master, IDevicePortalObject source);
        bool AllValidSolutionPartsSupportsHeadless(object obj);
    }
}

/*
 * Declares hooks that adjust a portal object at each lifecycle point: creating, created, load,
 * paste, import and version change. Only MutateOnCreatedAsync returns a value, a bool.
 */
using TelriRa.AutomationPortal.Api.Data;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Data
{
    internal interface IPortalObjectMutatorService
    {
        Task MutateOnCreateAsync(IPortalObject portalObject);

        Task<bool> MutateOnCreatedAsync(IPortalObject portalObject);

        Task MutateOnLoadAsync(IPortalObject portalObject);

        Task MutateOnPasteAsync(IPortalObject portalObject);

        Task MutateOnImportAsync(IPortalObject portalObject);

        Task MutateOnVersionChangeAsync(IPortalObject portalObject, bool preVersionChange);
    }
}

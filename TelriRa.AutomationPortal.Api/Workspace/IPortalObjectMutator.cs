using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Workspace
{
    public interface IPortalObjectMutator
    {
        /// <summary>
        /// Pass only portal objects for which Supports returns true to the Mutate methods.
        /// </summary>
        bool Supports(IPortalObject portalObject);

        /// <summary>
        /// Runs during creation, while MutateOnCreatedAsync runs later, once the default connectors
        /// exist.
        /// </summary>
        Task MutateOnCreateAsync(IPortalObject portalObject);

        /// <summary>
        /// Called when portal object model is created and the default connectors are added.
        /// </summary>
        /// <returns>A task containing the asynchronous operation result of a <see cref="bool"/>
        /// indicating whether the fully new connectors are all connected or not.</returns>
        Task<bool> MutateOnCreatedAsync(IPortalObject portalObject);

        /// <summary>
        /// Load, paste and import have separate hooks, so a mutator can treat each differently.
        /// </summary>
        Task MutateOnLoadAsync(IPortalObject portalObject);
        Task MutateOnPasteAsync(IPortalObject portalObject);
        Task MutateOnImportAsync(IPortalObject portalObject);

        /// <summary>
        /// Called before and after the device/protocol version in a <see cref="IPortalObject" /> has changed.
        /// </summary>
        /// <param name="portalObject">The portal object.</param>
        /// <param name="preVersionChange">True if this is called before the version is changed, <br />
        /// false if this is called after the version has changed.</param>
        Task MutateOnVersionChangeAsync(IPortalObject portalObject, bool preVersionChange);
    }
}

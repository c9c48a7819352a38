/*
 * Routes each lifecycle event of a portal object to every MEF-imported mutator whose Supports
 * check accepts that object. The create, load, paste, import and version-change hooks start all
 * matching mutators together and finish when all of them do. The created hook instead runs them
 * one after another and reports false as soon as one does.
 */
namespace TelriRa.AutomationPortal.Data.Private
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Workspace;

    [Export(typeof(IPortalObjectMutatorService))]
    internal class PortalObjectMutatorService : IPortalObjectMutatorService
    {
        /// <summary>
        /// Filled by MEF with every exported mutator and filtered again on each hook call.
        /// </summary>
        private readonly IEnumerable<IPortalObjectMutator> _mutators;

        [ImportingConstructor]
        public PortalObjectMutatorService([ImportMany] IEnumerable<IPortalObjectMutator> mutators)
        {
            _mutators = mutators;
        }

        public async Task MutateOnCreateAsync(IPortalObject portalObject)
        {
            // ToList runs every Supports check once, before any mutator starts; with no match,
            // WhenAll completes at once.
            var list = this.GetSupportedForPortalObject(portalObject).ToList();
            await Task.WhenAll(list.Select(x => x.MutateOnCreateAsync(portalObject)));
        }

        public async Task<bool> MutateOnCreatedAsync(IPortalObject portalObject)
        {
            foreach (var mutator in this.GetSupportedForPortalObject(portalObject))
            {
                // Once a mutator returns false, the later ones never run; with no supporting
                // mutator, the method returns true.
                if (false == await mutator.MutateOnCreatedAsync(portalObject))
                {
                    return false;
                }
            }

            return true;
        }

        public async Task MutateOnLoadAsync(IPortalObject portalObject)
        {
            var list = this.GetSupportedForPortalObject(portalObject).ToList();
            await Task.WhenAll(list.Select(x => x.MutateOnLoadAsync(portalObject)));
        }

        public async Task MutateOnPasteAsync(IPortalObject portalObject)
        {
            var list = this.GetSupportedForPortalObject(portalObject).ToList();
            await Task.WhenAll(list.Select(x => x.MutateOnPasteAsync(portalObject)));
        }

        public async Task MutateOnImportAsync(IPortalObject portalObject)
        {
            var list = this.GetSupportedForPortalObject(portalObject).ToList();
            await Task.WhenAll(list.Select(x => x.MutateOnImportAsync(portalObject)));
        }

        public async Task MutateOnVersionChangeAsync(IPortalObject portalObject, bool preVersionChange)
        {
            var list = this.GetSupportedForPortalObject(portalObject).ToList();
            await Task.WhenAll(list.Select(x => x.MutateOnVersionChangeAsync(portalObject, preVersionChange)));
        }

        private IEnumerable<IPortalObjectMutator> GetSupportedForPortalObject(IPortalObject portalObject)
        {
            // Lazy: Supports is evaluated again each time the result is enumerated.
            return _mutators.Where(x => x.Supports(portalObject));
        }
    }
}

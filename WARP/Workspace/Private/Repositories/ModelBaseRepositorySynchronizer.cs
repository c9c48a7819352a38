/*
 * Mirrors model-base additions and removals into the portal-object repository once Start
 * subscribes to the model-base repository's CollectionChanged event. For an added entity that
 * carries a portal object, the object is added and its device solutions are loaded. If a portal
 * object with the same Id is already present, only the solution context is updated. For a removed
 * entity, its portal object is removed. Reset notifications, which Clear raises, are ignored, so
 * clearing the model bases leaves the portal objects in place.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;

using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.CommonSystemServices.Assertion;

using Microsoft.Practices.Prism.Logging;

namespace TelriRa.AutomationPortal.Workspace.Private.Repositories
{
    [Export]
    internal class ModelBaseRepositorySynchronizer
    {
        private readonly ILoggerFacade loggerFacade;

        private readonly IModelBaseRepository modelBaseRepository;
        private readonly IRepository<IPortalObject> portalObjectRepository;
        private readonly ISolutionsService solutionsService;

        [ImportingConstructor]
        public ModelBaseRepositorySynchronizer(
            ILoggerFacade loggerFacade,
            IModelBaseRepository modelBaseRepository,
            IRepository<IPortalObject> portalObjectRepository,
            ISolutionsService solutionsService)
        {
            this.loggerFacade = loggerFacade;
            this.portalObjectRepository = portalObjectRepository;
            this.modelBaseRepository = modelBaseRepository;
            this.solutionsService = solutionsService;
        }

        /// <summary>
        /// Nothing is mirrored until this runs. Calling it twice subscribes twice, and each change
        /// is then handled twice.
        /// </summary>
        public void Start()
        {
            this.loggerFacade.Debug(
                $"Synchronization between {nameof(IModelBaseRepository)} and {nameof(IRepository<IPortalObject>)}" +
                " has started.");

            this.modelBaseRepository.CollectionChanged += this.OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // NewItems holds the array passed by AddRange or Initialize, so the cast to
                    // ModelBase holds for changes from those paths.
                    this.OnEntitiesAdded(e.NewItems.Cast<ModelBase>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    this.OnEntitiesRemoved(e.OldItems.Cast<ModelBase>());
                    break;
                // Reset carries no items, so a cleared model-base repository leaves the
                // portal-object repository unchanged.
                case NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    // Only Add, Remove and Reset are expected; Replace or Move actions fail the
                    // assertion.
                    Assert.Fail("Unexpected action = " + e.Action);
                    break;
            }
        }

        private void OnEntitiesAdded(IEnumerable<ModelBase> entities)
        {
            foreach (var entity in entities)
            {
                var modelBase = entity;
                // Entities without a portal object have nothing to mirror.
                if (modelBase.PortalObject == default(IPortalObject))
                {
                    continue;
                }

                // Matching is by Id, not by reference, so a different instance whose Id is already
                // present is not added again.
                if (this.portalObjectRepository.Get(
                    p => p.Id == modelBase.PortalObject.Id).Any())
                {
                    // The as-cast yields null for portal objects that are not device objects, and
                    // that null is passed on unchanged.
                    this.solutionsService.UpdateSolutionContext(modelBase.PortalObject as IDevicePortalObject);
                    continue;
                }

                this.loggerFacade.Debug(
                    $"Adding PortalObject. Id = {modelBase.PortalObject.Id} " +
                    $"Name = {modelBase.PortalObject.Name}");
                this.portalObjectRepository.Add(modelBase.PortalObject);
                this.solutionsService.AddSolutionsFromDevice(modelBase.PortalObject as IDevicePortalObject);
            }
        }

        private void OnEntitiesRemoved(IEnumerable<ModelBase> entities)
        {
            foreach (var entity in entities)
            {
                var modelBase = entity;
                var portalObject = modelBase.PortalObject;
                if (portalObject != default(IPortalObject))
                {
                    this.loggerFacade.Debug($"Removing PortalObject. Id = {modelBase.PortalObject.Id}");
                    // Removal is unconditional, unlike adding, which checks the Id first; the
                    // entity's own portal object instance is passed.
                    this.portalObjectRepository.Remove(modelBase.PortalObject);
                }
            }
        }
    }
}

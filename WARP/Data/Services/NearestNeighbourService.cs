/*
 * Finds the portal objects linked to a given object through connection objects. It then either
 * filters those neighbours by type or maps them to their associated objects. A connection's
 * neighbours are its own two endpoints. Any other object's neighbours are the far endpoints of
 * every stored connection that touches it, matched by Id.
 */
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Repository;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
namespace TelriRa.AutomationPortal.Data.Services
{
    [Export(typeof(INearestNeighbourService))]
    public class NearestNeighbourService : INearestNeighbourService
    {
        private readonly IAssociatedObjectService _associatedObjectService;
        private readonly IRepository<IPortalObject> _portalObjectRepository;
        [ImportingConstructor]
        public NearestNeighbourService(
            IAssociatedObjectService associatedObjectService,
            IRepository<IPortalObject> portalObjectRepository)
        {
            _associatedObjectService = associatedObjectService;
            _portalObjectRepository = portalObjectRepository;
        }
        IEnumerable<T> INearestNeighbourService.OfType<T>(IPortalObject portalObject)
        {
            return GetNeighbours(portalObject)
                .OfType<T>();
        }
        IEnumerable<TAssociatedObject> INearestNeighbourService.GetAssociated<TAssociatedObject>(IPortalObject portalObject)
        {
            IEnumerable<IPortalObject> portalObjects = GetNeighbours(portalObject);

            return GetAssociated<IPortalObject, TAssociatedObject>(portalObjects);
        }
        private IEnumerable<IPortalObject> GetNeighbours(IPortalObject portalObject)
        {
            // A connection answers from its own endpoints without querying the repository. Both
            // entries are kept even when they are the same object.
            if (portalObject is IConnectionObject connectionObject)
            {
                return new List<IPortalObject>
                {
                    connectionObject.First.PortalObject,
                    connectionObject.Second.PortalObject
                };
            }

            // ToList runs the repository query once, so the emptiness check and the projection
            // below work on the same snapshot.
            IEnumerable<IConnectionObject> connectionObjects = _portalObjectRepository
                .GetOfType<IConnectionObject>()
                .Where(x => x.First.PortalObject.Id == portalObject.Id || x.Second.PortalObject.Id == portalObject.Id)
                .ToList();

            if (!connectionObjects.Any())
            {
                return new List<IPortalObject>();
            }

            // Returns the endpoint whose Id differs from the query. For example, querying B
            // against connection (A, B) yields A. A connection whose two ends are both the queried
            // object yields that object itself.
            return connectionObjects.Select(x => x.First.PortalObject.Id == portalObject.Id ? x.Second.PortalObject : x.First.PortalObject);
        }

        private IEnumerable<TAssociatedObject> GetAssociated<TIdentifiable, TAssociatedObject>(IEnumerable<TIdentifiable> identifiables)
            where TIdentifiable : IPortalObject
            where TAssociatedObject : class
        {
            // Results are built eagerly, so the associated-object service is called once per
            // neighbour during this call.
            List<TAssociatedObject> associatedObjects = new List<TAssociatedObject>();
            foreach (TIdentifiable identifiable in identifiables)
            {
                TAssociatedObject associatedObject = _associatedObjectService.GetAssociated<TAssociatedObject>(identifiable);
                // Neighbours with no associated object are dropped, so the result can be shorter
                // than the neighbour list.
                if (associatedObject is null)
                {
                    continue;
                }
                associatedObjects.Add(associatedObject);
            }
            return associatedObjects;
        }
    }
}

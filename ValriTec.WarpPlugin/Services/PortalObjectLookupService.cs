namespace TelriRa.ValriTec.WarpPlugin.Services
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;

    using TelriRa.ValriTec.WarpPlugin.Extensions;
    using TelriRa.ValriTec.WarpPlugin.Utilities;
    using TelriRa.AutomationPortal.Api.Connection;
    using TelriRa.AutomationPortal.Api.Data;

    using TelriRa.ValriTec.WarpPlugin.Workspace;

    /// <summary>
    /// Members are implemented explicitly, so they are reachable only through
    /// IPortalObjectLookupService.
    /// </summary>
    [Export(typeof(IPortalObjectLookupService))]
    internal class PortalObjectLookupService : IPortalObjectLookupService
    {
        /// <summary>
        /// Lazy defers resolving the neighbour service until a non-cloud object actually needs a
        /// neighbour search.
        /// </summary>
        private readonly Lazy<INearestNeighbourService> nearestNeighbourService;

        [ImportingConstructor]
        public PortalObjectLookupService(Lazy<INearestNeighbourService> nearestNeighbourService)
        {
            Assert.IsNotNull(nearestNeighbourService);

            this.nearestNeighbourService = nearestNeighbourService;
        }

        ICloudPortalObject IPortalObjectLookupService.GetCloudPortalObject(IPortalObject portalObject)
        {
            // Try and cast to wanted type first
            if (portalObject is ICloudPortalObject cloudPortalObject)
            {
                // An object that already is cloud is returned as is, skipping the neighbour
                // search.
                return cloudPortalObject;
            }

            // Check that the portal object is not null and that it is deemed to be cloud enabled
            if (portalObject != null && portalObject.IsCloudEnabled())
            {
                // Yields null when the neighbour search finds no cloud object. Only the first
                // match is used.
                return this.nearestNeighbourService.Value.OfType<ICloudPortalObject>(portalObject)
                                                    .FirstOrDefault();
            }

            // The portalObject is determine to not support cloud, return null
            return null;
        }

        IPortalObject IPortalObjectLookupService.GetNonCloudPortalObject(IConnectionObject connectionObject)
        {
            // Check if we have a connection at all
            if (connectionObject is null || connectionObject.First is null || connectionObject.Second is null)
            {
                return null;
            }

            // Check whether we have an object to check in the first place
            if (connectionObject.First.PortalObject == null || connectionObject.Second.PortalObject == null)
            {
                return null;
            }

            // Now check if the first object is a cloud portal object
            if (connectionObject.First.PortalObject is ICloudPortalObject)
            {
                // Only First is inspected. Second is returned whenever First is cloud, and First
                // otherwise, whatever type Second has.
                return connectionObject.Second.PortalObject;
            }

            return connectionObject.First.PortalObject;
        }

        (ICloudPortalObject cloudPortalObject, IPortalObject nonCloudPortalObject) IPortalObjectLookupService.GetCloudAndNonCloudPortalObjects(IConnectionObject connectionObject)
        {
            // Check if we have a connection at all
            if (connectionObject is null || connectionObject.First is null || connectionObject.Second is null)
            {
                return (null, null);
            }

            // Check whether we have an object to check in the first place
            if (connectionObject.First.PortalObject == null || connectionObject.Second.PortalObject == null)
            {
                return (null, null);
            }

            // Check if any of the two objects is a cloud portal object
            var firstIsCloud = connectionObject.First?.PortalObject is ICloudPortalObject;
            var secondIsCloud = connectionObject.Second?.PortalObject is ICloudPortalObject;
            
            // Assert that one and only one is a cloud portal
            if (firstIsCloud && secondIsCloud)
            {
                // Unlike missing ends, which yield (null, null), a connection whose ends are both
                // cloud or both non-cloud is rejected with an exception. Exactly one end must be
                // cloud.
                throw new System.ArgumentException("Specified connection object will return two cloud portal object which is not supported.", nameof(connectionObject));
            }

            if (!firstIsCloud && !secondIsCloud)
            {
                throw new System.ArgumentException("Specified connection object contains no cloud portal objects.", nameof(connectionObject));
            }

            // Now check if the first object is a cloud portal object
            if (firstIsCloud)
            {
                // The cast cannot fail because firstIsCloud was just tested. The other end is
                // known not to be cloud after the checks above.
                return ((ICloudPortalObject)connectionObject.First.PortalObject, connectionObject.Second.PortalObject);
            }

            return ((ICloudPortalObject)connectionObject.Second.PortalObject, connectionObject.First.PortalObject);
        }
    }
}

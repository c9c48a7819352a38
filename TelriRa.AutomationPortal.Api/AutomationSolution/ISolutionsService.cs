/*
 * Links devices to their automation solutions. Solutions are added to a device portal object,
 * parts are looked up by device and back, and flags on a device's parts are set when they must be
 * rebuilt or regenerated. Listeners learn of added and removed parts through the two events.
 */
using System;
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    /// <summary>
    /// Keeps the solution parts of the project and the devices they reference.
    /// </summary>
    public interface ISolutionsService
    {
        event EventHandler<SolutionPartEventArgs> SolutionPartAdded;

        event EventHandler<SolutionPartEventArgs> SolutionPartRemoved;

        /// <summary>
        /// Lookups in both directions: from a device to its parts and from a part to its device.
        /// </summary>
        IEnumerable<SolutionPart> GetReferencedSolutionParts(IDevicePortalObject devicePortalObject);

        IPortalObject GetDeviceFromSolutionPart(SolutionPart solutionPart);

        bool AreAllSolutionPartsConnected(ISolutionPart solutionPart);

        IEnumerable<SolutionProperty> ExtractPropertiesFromFileToSolutionPart(SolutionPart solutionPart, SolutionFile file);

        void AddSolutionsFromDevice(IDevicePortalObject devicePortalObject);

        /// <summary>
        /// Unlike AddSolutionsFromDevice, this is given the solutions to add, and the device is
        /// optional.
        /// </summary>
        void AddSolutionsToDevicePortalObject(IEnumerable<ISolution> solutions, IDevicePortalObject devicePortalObjectSource, IDevice device = null);

        void UpdateSolutionContext(IDevicePortalObject devicePortalObject);

        void SetRebuildRequiredForSolutionParts(IDevicePortalObject devicePortalObject, string target = null);

        void SetRequiresRegenerateForSolutionParts(IDevicePortalObject devicePortalObject);

        void Remove(SolutionPortalObject solution);
    }
}

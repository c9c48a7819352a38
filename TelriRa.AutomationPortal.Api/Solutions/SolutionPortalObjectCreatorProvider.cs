/*
 * Exports through MEF a creator that wraps a device in a SolutionObject; SupportedType ties it to
 * SolutionDevice, and both create paths build the same object around the given device.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using SolutionObject = TelriRa.AutomationPortal.Api.AutomationSolution.SolutionPortalObject;

namespace TelriRa.AutomationPortal.Api.Solutions
{
    [Export(typeof(IPortalObjectCreatorProvider))]
    class SolutionPortalObjectCreatorProvider : IPortalObjectCreatorProvider
    {


        #region IPortalObjectCreatorProvider Members

        public Type SupportedType
        {
            get { return typeof(SolutionDevice); }
        }

        public IPortalObject Create(IDevice device)
        {
            // The cast to Device throws InvalidCastException if the passed IDevice is some other
            // implementation; a null device is stored as null.
            var portalObject = new SolutionObject
            {
                Device = (Device)device,
            };

            return portalObject;
        }

        public IPortalObject CreateFromImport(IDevice device, string[] projectPaths, bool absolutePath)
        {
            // Only a null array is rejected; an empty array passes and yields the same object
            // Create would build.
            if (projectPaths == null)
            {
                throw new ArgumentNullException("projectPaths");
            }


            var portalObject = new SolutionObject
            {
                Device = (Device)device
            };


            return portalObject;
        }


        public void OnCopied(IPortalObject portalObject)
        {

        }


        #endregion
    }
}

/*
 * A factory for portal objects of one supported type, built from a device or imported with project
 * paths, with a hook that runs after copying.
 */
using System;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.Api.Data
{
    public interface IPortalObjectCreatorProvider
    {
        Type SupportedType { get; }

        IPortalObject Create(IDevice device);

        IPortalObject CreateFromImport(
            IDevice device,
            string[] projectPaths,
            bool absolutePath);

        void OnCopied(IPortalObject portalObject);
    }
}

/*
 * Declares a factory that wraps an external resource of a device in its view model; the device
 * must not be null.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalResources;
using JetBrains.Annotations;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    internal interface IExternalResourceViewModelProvider
    {
        ExternalResourceViewModel Provide(IExternalResource externalResource, [NotNull] IPortalObject device);
    }
}

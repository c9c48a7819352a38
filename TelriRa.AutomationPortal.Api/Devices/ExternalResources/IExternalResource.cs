/*
 * Describes an external resource: display name, absolute and relative URIs, arguments and a
 * context menu id.
 */
namespace TelriRa.AutomationPortal.Api.Devices.ExternalResources
{
    public interface IExternalResource
    {
        string DisplayName { get; }

        string AbsoluteUri { get; set; }

        string RelativeUri { get; }

        string Arguments { get; }

        int ContextMenuId { get; }
    }
}

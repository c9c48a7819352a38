/*
 * Exposes one read-only PortalObject for whatever holds it.
 */
namespace TelriRa.AutomationPortal.Api.Data
{
    public interface IPortalObjectOwner
    {
        IPortalObject PortalObject { get; }
    }
}

/*
 * Declares purging of associated objects for several contexts, for one context and service type,
 * or for everything.
 */
namespace TelriRa.AutomationPortal.Api.AssociatedObject
{
    public interface IAssociatedObjectCleaner
    {
        void Purge(IIdentifiable[] contexts);

        void Purge<TService>(IIdentifiable context) where TService : class;

        void Purge();
    }
}

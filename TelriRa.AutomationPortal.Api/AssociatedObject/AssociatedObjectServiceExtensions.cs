namespace TelriRa.AutomationPortal.Api.AssociatedObject
{
    /// <summary>
    /// Extension over IAssociatedObjectService; the result is whatever GetAssociated returns for
    /// the context.
    /// </summary>
    public static class AssociatedObjectServiceExtensions
    {
        /// <summary>
        /// Gets the object of type <typeparamref name="TService"/> associated with <paramref name="context"/>.
        /// </summary>
        public static TService GetFor<TService>(this IAssociatedObjectService service, IIdentifiable context, ExcludeNullObjectScope scope)
            where TService : class
        {
            return service.GetAssociated<TService>(context);
        }
    }
}

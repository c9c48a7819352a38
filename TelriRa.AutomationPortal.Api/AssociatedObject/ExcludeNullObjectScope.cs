namespace TelriRa.AutomationPortal.Api.AssociatedObject
{
    /// <summary>
    /// Where a lookup through <see cref="AssociatedObjectServiceExtensions.GetFor{TService}"/> may not end in a null object.
    /// </summary>
    public enum ExcludeNullObjectScope
    {
        /// <summary>
        /// The only scope: the object itself and its parents.
        /// </summary>
        YourselfAndParents
    }
}

namespace TelriRa.Common.Mvvm
{
    /// <summary>
    /// View model provider.
    /// </summary>
    public interface IViewModelProvider
    {
        /// <summary>
        /// Provide a view model instance.
        /// </summary>
        /// <typeparam name="T">The view model type to provide.</typeparam>
        /// <returns>A view model instance.</returns>
        T Provide<T>();
    }
}

namespace TelriRa.Common.Mvvm
{
    using System.ComponentModel.Composition;

    using Microsoft.Practices.ServiceLocation;

    /// <summary>
    /// Provider of view models.
    /// </summary>
    [Export(typeof(IViewModelProvider))]
    public class ViewModelProvider : IViewModelProvider
    {
        /// <summary>
        /// Provides view models of specified type.
        /// </summary>
        /// <typeparam name="T">The type of views model to provide.</typeparam>
        /// <returns>The ViewModel.</returns>
        public T Provide<T>()
        {
            // ServiceLocator.Current must be set first; whether the instance is shared or new
            // depends on its registration.
            return ServiceLocator.Current.GetInstance<T>();
        }
    }
}

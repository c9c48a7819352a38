// Stand-in for Microsoft.Practices.ServiceLocation (Common Service Locator 1.x): the ambient service locator that the bootstrapper sets.
using System;

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// Resolves services from the application's container.
    /// </summary>
    public interface IServiceLocator
    {
        object GetInstance(Type serviceType);

        TService GetInstance<TService>();
    }

    /// <summary>
    /// Holds the current <see cref="IServiceLocator"/>; <see cref="Current"/> is null until a provider is set.
    /// </summary>
    public static class ServiceLocator
    {
        private static Func<IServiceLocator> currentProvider;

        public static IServiceLocator Current
        {
            get { return currentProvider == null ? null : currentProvider(); }
        }

        public static void SetLocatorProvider(Func<IServiceLocator> newProvider)
        {
            currentProvider = newProvider;
        }
    }
}

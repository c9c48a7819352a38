namespace TelriRa.AutomationPortal.Api.Composition
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TelriRa.CommonSystemServices.Assertion;

    /// <summary>
    /// Type based provider base class
    /// </summary>
    /// <typeparam name="T">The type that the provider returns</typeparam>
    public class TypeBasedProviders<T>
    {
        private readonly Dictionary<Type, T> typeToProviderMap;

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeBasedProviders{T}"/> class.
        /// </summary>
        /// <param name="providers">
        /// The enumerable of all providers of type <typeparamref name="T"/>.
        /// </param>
        /// <param name="typeSelector">
        /// The type selector func to determine which type the provider is for.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// When the providers is <see langword="null"/>.
        /// </exception>
        public TypeBasedProviders(IEnumerable<T> providers, Func<T, Type> typeSelector)
        {
            Assert.IsNotNull(providers, nameof(providers));
            // ToDictionary enumerates the providers once. Two providers that select the same type
            // throw ArgumentException here, and a null selected type throws ArgumentNullException.
            this.typeToProviderMap = providers.ToDictionary(typeSelector);
        }

        /// <summary>
        /// Provides the instance by using the specified <paramref name="type"/>.
        /// </summary>
        /// <param name="type">
        /// The type to base the provider on.
        /// </param>
        /// <param name="throwsExceptionIfNotFound">
        /// <see langword="true"/> to throw exception when the provider instance is not
        /// found, otherwise <see langword="false"/>. Default is <see langword="true"/>
        /// </param>
        /// <returns>The provider of type <typeparamref name="T"/>.</returns>
        /// <exception cref="ArgumentException">
        /// If <paramref name="throwsExceptionIfNotFound"/> is <see langword="true"/> and
        /// no provider for the specified <paramref name="type"/> could be found.
        /// </exception>
        public T Provide(Type type, bool throwsExceptionIfNotFound = true)
        {
            Assert.IsNotNull(type, nameof(type));

            // Lookup is by exact type. A provider registered for a base class or interface is not
            // returned for a derived type.
            if (this.typeToProviderMap.TryGetValue(type, out var provider))
            {
                return provider;
            }

            if (throwsExceptionIfNotFound)
            {
                throw new ArgumentException("No specific provider found for " + type, nameof(type));
            }

            // For a reference T this is null, so callers passing false must check the result.
            return default(T);
        }
    }
}

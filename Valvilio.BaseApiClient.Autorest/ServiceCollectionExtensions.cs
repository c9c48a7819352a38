/*
 * Registers an AutoRest client pair with dependency injection. It sets up a named, typed
 * HttpClient for TClientInterface with two retry handlers and an optional correlation handler. It
 * also registers an IApiClientFactory<TClientInterface> that builds ApiClientFactory from those
 * services. Callers resolve the factory and create clients from it, and the factory's HttpClient
 * comes from IHttpClientFactory under the interface's type name.
 */
using System;
using System.Linq;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using Microsoft.Rest;
using Valvilio.BaseApiClient.Abstractions;
using Valvilio.BaseApiClient.Abstractions.Config;
using Valvilio.BaseApiClient.Authentication;
using Valvilio.BaseApiClient.Authentication.Azure;
using Valvilio.BaseApiClient.Autorest.Private;
using Valvilio.BaseApiClient.Autorest.Private.Logging;
using Valvilio.Logging.Abstractions.Correlation;

namespace Valvilio.BaseApiClient.Autorest
{
	public static class ServiceCollectionExtensions
	{
		/// <summary>
		/// serviceLifetime applies only to the factory registration, while the handlers and the
		/// authentication proxy factory are registered as transient; optionalConfigurator, when
		/// given, configures the named HttpClient.
		/// </summary>
		public static IServiceCollection AddApiClient<TClientInterface, TClientImpl>(
			this IServiceCollection services, ApiClientConfig apiClientConfig,
			ServiceLifetime serviceLifetime = ServiceLifetime.Scoped,
			Action<HttpClient> optionalConfigurator = null)
			where TClientInterface : IApiClient
			where TClientImpl : ServiceClient<TClientImpl>, TClientInterface, new()
		{
			if (services is null)
			{
				throw new ArgumentNullException(nameof(services));
			}

			if (apiClientConfig is null)
			{
				throw new ArgumentNullException(nameof(apiClientConfig));
			}

			services.AddTransient<IAuthenticationContextProxyFactory, AzureAuthenticationContextProxyFactory>();

			services.AddTransient<RetryAfterDelegatingHandler>();
			services.AddTransient<RetryDelegatingHandler>();

			var clientInterfaceName = typeof(TClientInterface).Name;

			IHttpClientBuilder httpClientProviderBuilder =
				optionalConfigurator != null
					? services.AddHttpClient<IHttpClientProvider<TClientInterface>, HttpClientProvider<TClientInterface>>(
						clientInterfaceName, optionalConfigurator)
					: services.AddHttpClient<IHttpClientProvider<TClientInterface>, HttpClientProvider<TClientInterface>>(clientInterfaceName);

			httpClientProviderBuilder
				.AddHttpMessageHandler<RetryAfterDelegatingHandler>()
				.AddHttpMessageHandler<RetryDelegatingHandler>();

			if (apiClientConfig.EnableCorrelationLogging)
			{
				// The check only sees registrations already in the collection, so
				// ICorrelationMetadataProvider must be added before this method is called, even
				// though it is resolved later.
				ThrowIfCorrelationMetadataProviderIsNotRegistered(services);

				services.AddTransient<CorrelationDelegatingHandler>();

				// Added after the two retry handlers, so it is the innermost of the three, nearest
				// the primary handler.
				httpClientProviderBuilder
					.AddHttpMessageHandler<CorrelationDelegatingHandler>();
			}

			services.Add(new ServiceDescriptor(typeof(IApiClientFactory<TClientInterface>),
				provider =>
				{
					var httpClientProvider = provider.GetRequiredService<IHttpClientProvider<TClientInterface>>();
					var factory = provider.GetRequiredService<IAuthenticationContextProxyFactory>();

					// The config captured from the registration call is shared by every factory
					// this delegate builds.
					var apiClientFactory = new ApiClientFactory<TClientInterface, TClientImpl>(
						apiClientConfig,
						httpClientProvider,
						factory);

					return apiClientFactory;
				}, serviceLifetime));

			return services;
		}

		private static void ThrowIfCorrelationMetadataProviderIsNotRegistered(IServiceCollection services)
		{
			var isCorrelationProviderRegistered = services.Any(service => service.ServiceType == typeof(ICorrelationMetadataProvider));

			if (!isCorrelationProviderRegistered)
			{
				throw new InvalidOperationException("You should register ICorrelationMetadataProvider if you want to enable correlation logging");
			}
		}
	}
}

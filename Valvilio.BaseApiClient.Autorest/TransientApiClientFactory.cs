/*
 * Standalone IApiClientFactory for use without dependency injection. On the first create call it
 * builds one HttpClient and an ApiClientFactory with the Azure authentication proxy factory, then
 * reuses them for every later client. The HttpClient is a plain one, without the message handlers
 * that AddApiClient registers. Dispose releases that HttpClient.
 */
using System;
using System.Net.Http;
using Microsoft.Rest;
using Valvilio.BaseApiClient.Abstractions;
using Valvilio.BaseApiClient.Abstractions.Config;
using Valvilio.BaseApiClient.Authentication;
using Valvilio.BaseApiClient.Authentication.Azure;
using Valvilio.BaseApiClient.Autorest.Private;

namespace Valvilio.BaseApiClient.Autorest
{
	public sealed class TransientApiClientFactory<TClientInterface, TClientImpl> : IApiClientFactory<TClientInterface>, IDisposable
		where TClientInterface : IApiClient
		where TClientImpl : ServiceClient<TClientImpl>, TClientInterface, new()
	{
		private readonly ApiClientConfig m_Config;
		private readonly Lazy<IApiClientFactory<TClientInterface>> m_InnerApiClientFactoryLazy;

		private HttpClient m_HttpClient;

		public TransientApiClientFactory(ApiClientConfig config)
		{
			m_Config = config ?? throw new ArgumentNullException(nameof(config));
			// A Lazy given only a factory delegate is thread-safe, so concurrent first calls still
			// create a single HttpClient and inner factory.
			m_InnerApiClientFactoryLazy = new Lazy<IApiClientFactory<TClientInterface>>(CreateInnerApiClientFactory);
		}

		public TClientInterface CreateWithAnonymousAuthentication()
		{
			var value = m_InnerApiClientFactoryLazy.Value;
			return value.CreateWithAnonymousAuthentication();
		}

		public TClientInterface CreateWithExistingAuthentication(string originalJwtToken)
		{
			var value = m_InnerApiClientFactoryLazy.Value;
			return value.CreateWithExistingAuthentication(originalJwtToken);
		}

		public TClientInterface CreateWithAuthenticationAsApplication()
		{
			return m_InnerApiClientFactoryLazy.Value.CreateWithAuthenticationAsApplication();
		}

		public void Dispose()
		{
			// If no client was ever created, the HttpClient was never built, and the
			// null-conditional makes Dispose do nothing.
			m_HttpClient?.Dispose();
		}

		private IApiClientFactory<TClientInterface> CreateInnerApiClientFactory()
		{
			m_HttpClient = new HttpClient();
			var provider = new HttpClientProvider<TClientInterface>(m_HttpClient);
			var factory = new AzureAuthenticationContextProxyFactory();
			var apiClientFactory = new ApiClientFactory<TClientInterface, TClientImpl>(
				m_Config,
				provider,
				factory);

			return apiClientFactory;
		}
	}
}

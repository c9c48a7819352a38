/*
 * Builds AutoRest-generated clients of type TClientImpl and returns them as TClientInterface, in
 * three ways: with no credentials, with a token the caller supplies, or with a token provider
 * built from the proxy factory and the config's SsoConfig. Each path creates a new client with the
 * configured BaseUri. It then calls the client's Initialize with an AutorestClientInitializer that
 * carries the provider's HttpClient and the retry flag. The two token paths share
 * CreateWithTokenProvider, which wraps the library's token provider in AutorestTokenProviderProxy
 * so that AutoRest's TokenCredentials can use it.
 */
using System;
using Microsoft.Rest;
using Valvilio.BaseApiClient.Abstractions;
using Valvilio.BaseApiClient.Abstractions.Config;
using Valvilio.BaseApiClient.Authentication;
using Valvilio.BaseApiClient.Autorest.Private.Authentication;

namespace Valvilio.BaseApiClient.Autorest.Private
{
	internal sealed class ApiClientFactory<TClientInterface, TClientImpl> : IApiClientFactory<TClientInterface>
		where TClientInterface : IApiClient
		where TClientImpl : ServiceClient<TClientImpl>, TClientInterface, new()
	{
		private readonly ApiClientConfig m_Config;
		private readonly IHttpClientProvider<TClientInterface> m_HttpClientProvider;
		private readonly IAuthenticationContextProxyFactory m_ProxyFactory;

		public ApiClientFactory(
			ApiClientConfig config,
			IHttpClientProvider<TClientInterface> httpClientProvider,
			IAuthenticationContextProxyFactory proxyFactory)
		{
			m_Config = config;
			m_HttpClientProvider = httpClientProvider ?? throw new ArgumentNullException(nameof(httpClientProvider));
			m_ProxyFactory = proxyFactory ?? throw new ArgumentNullException(nameof(proxyFactory));
		}

		public TClientInterface CreateWithAnonymousAuthentication()
		{
			var client = new TClientImpl
			{
				BaseUri = m_Config.BaseUri
			};

			// The anonymous path passes no credentials, so the initializer's Credentials stays
			// null through the optional parameter's default.
			var initializer = CreateInitializer();

			client.Initialize(initializer);

			return client;
		}

		public TClientInterface CreateWithExistingAuthentication(string originalJwtToken)
		{
			var tokenProvider = new OriginalTokenProvider(originalJwtToken);
			var client = CreateWithTokenProvider(tokenProvider);

			return client;
		}

		public TClientInterface CreateWithAuthenticationAsApplication()
		{
			var tokenProvider = new ApplicationTokenProvider(m_ProxyFactory, m_Config.SsoConfig);
			var client = CreateWithTokenProvider(tokenProvider);

			return client;
		}

		private TClientInterface CreateWithTokenProvider(Valvilio.BaseApiClient.Authentication.ITokenProvider tokenProvider)
		{
			var client = new TClientImpl
			{
				BaseUri = m_Config.BaseUri
			};

			var provider = new AutorestTokenProviderProxy(tokenProvider);
			ServiceClientCredentials tokenCredentials = new TokenCredentials(provider);

			// The credentials are attached to the client before Initialize runs, and the same
			// object is also handed to the initializer below.
			tokenCredentials.InitializeServiceClient(client);

			var initializer = CreateInitializer(tokenCredentials);

			client.Initialize(initializer);

			return client;
		}

		private AutorestClientInitializer CreateInitializer(ServiceClientCredentials tokenCredentials = null)
		{
			var initializer = new AutorestClientInitializer(m_HttpClientProvider.HttpClient, m_Config.EnableRetryPolicy, tokenCredentials);

			return initializer;
		}
	}
}

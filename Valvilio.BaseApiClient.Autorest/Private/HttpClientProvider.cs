/*
 * Gives each client interface its own HttpClient registration: the type parameter only separates
 * registrations per TClientInterface, and the class keeps whatever HttpClient it is constructed
 * with.
 */
using System.Net.Http;
using Valvilio.BaseApiClient.Abstractions;

namespace Valvilio.BaseApiClient.Autorest.Private
{
	internal interface IHttpClientProvider<TClientInterface> where TClientInterface : IApiClient
	{
		HttpClient HttpClient { get; }
	}

	internal sealed class HttpClientProvider<TClientInterface> : IHttpClientProvider<TClientInterface> where TClientInterface : IApiClient
	{
		public HttpClient HttpClient { get; }

		public HttpClientProvider(HttpClient httpClient)
		{
			HttpClient = httpClient;
		}
	}
}

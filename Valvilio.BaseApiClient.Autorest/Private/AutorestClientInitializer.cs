/*
 * Holds the HttpClient, retry flag and credentials that ApiClientFactory hands to a client's
 * Initialize; they are fixed at construction, and Credentials is null for anonymous clients.
 */
using System.Net.Http;
using Microsoft.Rest;
using Valvilio.BaseApiClient.Abstractions;

namespace Valvilio.BaseApiClient.Autorest.Private
{
	sealed internal class AutorestClientInitializer : IApiClientInitializer<ServiceClientCredentials>
	{
		public HttpClient HttpClient { get; }
		public bool EnableRetryPolicy { get; }
		public ServiceClientCredentials Credentials { get; }

		public AutorestClientInitializer(
			HttpClient httpClient,
			bool enableRetryPolicy,
			ServiceClientCredentials credentials)
		{
			HttpClient = httpClient;
			EnableRetryPolicy = enableRetryPolicy;
			Credentials = credentials;
		}
	}
}

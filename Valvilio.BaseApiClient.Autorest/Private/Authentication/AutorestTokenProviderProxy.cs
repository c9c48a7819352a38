/*
 * Adapts the library's own token provider to AutoRest's Microsoft.Rest.ITokenProvider, passing
 * each header request on to the wrapped provider.
 */
using System;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Valvilio.BaseApiClient.Authentication;

namespace Valvilio.BaseApiClient.Autorest.Private.Authentication
{
	internal sealed class AutorestTokenProviderProxy : Microsoft.Rest.ITokenProvider
	{
		public ITokenProvider InternalTokenProvider { get; }

		public AutorestTokenProviderProxy(
			ITokenProvider tokenProvider)
		{
			// A null provider is rejected here, so every header request has a provider to go to.
			InternalTokenProvider = tokenProvider ?? throw new ArgumentNullException(nameof(tokenProvider));
		}

		public Task<AuthenticationHeaderValue> GetAuthenticationHeaderAsync(CancellationToken cancellationToken)
		{
			return InternalTokenProvider.GetAuthenticationHeaderAsync();
		}
	}
}

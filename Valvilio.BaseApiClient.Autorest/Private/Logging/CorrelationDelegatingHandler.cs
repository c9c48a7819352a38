/*
 * Message handler that sets a Request-Id header on each outgoing request from the current
 * correlation metadata's CorrelationId, then passes the request down the handler chain.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Valvilio.Logging.Abstractions.Correlation;

namespace Valvilio.BaseApiClient.Autorest.Private.Logging
{
	internal sealed class CorrelationDelegatingHandler : DelegatingHandler
	{
		private readonly ICorrelationMetadataProvider m_CorrelationMetadataProvider;

		public CorrelationDelegatingHandler(
			ICorrelationMetadataProvider correlationMetadataProvider)
		{
			m_CorrelationMetadataProvider = correlationMetadataProvider ?? throw new ArgumentNullException(nameof(correlationMetadataProvider));
		}

		protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			var correlationMetadata = m_CorrelationMetadataProvider.GetCorrelationMetadata();

			// Sending fails outright when the current context has no metadata, so every request
			// through this handler must run where correlation has been set.
			if (correlationMetadata == null)
			{
				throw new Exception("Correlation metadata is not set for current context");
			}

			request.Headers.Add("Request-Id", correlationMetadata.CorrelationId);

			return base.SendAsync(request, cancellationToken);
		}
	}
}

/*
 * Decides whether a failed call is worth retrying by reading the HTTP status from a Microsoft.Rest
 * HttpOperationException or a WebException.
 */
namespace Valvilio.AdminCenter.Client.Extensions
{
    using Microsoft.Rest;
    using System;
    using System.Collections.Generic;
    using System.Net;

    public static class ExceptionExtensions
    {
        /// <summary>
        /// GatewayTimeout (504), RequestTimeout (408) and ServiceUnavailable (503) count as
        /// transient; any other status, such as 500, does not.
        /// </summary>
        private static readonly List<HttpStatusCode> StatusCodes = new List<HttpStatusCode>
        {
            HttpStatusCode.GatewayTimeout,
            HttpStatusCode.RequestTimeout,
            HttpStatusCode.ServiceUnavailable
        };

        public static bool IsTransient(this Exception exception)
        {
            // The first cast that finds a status wins; any other exception type, or one without a
            // response, gives null and so false.
            var statusCode =
                (exception as HttpOperationException)?.Response?.StatusCode ??
                ((exception as WebException)?.Response as HttpWebResponse)?.StatusCode;

            return statusCode.HasValue && StatusCodes.Contains(statusCode.Value);
        }
    }
}

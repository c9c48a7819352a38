/*
 * Sends AdminCenter requests and turns replies into typed results. The constructor makes one
 * operations object that backs every operation group, and Initialize supplies the HTTP client and
 * credentials. SendAsync joins the base URI with a route, adds headers, serializes the body, lets
 * the credentials process the request, then checks the status and deserializes the reply. BaseUri
 * must be set before the first send.
 */
namespace Valvilio.AdminCenter.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Rest;
    using Microsoft.Rest.Serialization;
    using Newtonsoft.Json;
    using Valvilio.BaseApiClient.Abstractions;
    using Headers = System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>;

    /// <summary>
    /// REST client of the AdminCenter API. Every operation sends JSON to a route relative to <see cref="BaseUri"/>
    /// (the routes are listed in AdminCenterOperations.cs) and reads the <c>{success, errors}</c> envelope of
    /// a 200, 400, 401, 403, 404 or 500 reply (the statuses the server answers with one); any other status throws
    /// <see cref="HttpOperationException"/>.
    /// </summary>
    public class AdminCenterClient : ServiceClient<AdminCenterClient>, IAdminCenterClient
    {
        /// <summary>
        /// Membership in this list decides whether SendAsync deserializes the reply or throws.
        /// </summary>
        private static readonly List<HttpStatusCode> EnvelopeStatusCodes = new List<HttpStatusCode>
        {
            HttpStatusCode.OK,
            HttpStatusCode.BadRequest,
            HttpStatusCode.Unauthorized,
            HttpStatusCode.Forbidden,
            HttpStatusCode.NotFound,
            HttpStatusCode.InternalServerError,
        };

        /// <summary>
        /// The HTTP client comes from <see cref="Initialize{TCredentials}"/>; its owner (the factory) disposes it.
        /// </summary>
        public AdminCenterClient()
            : base(null, false)
        {
            // One instance implements all fifteen group interfaces, so every group property
            // returns the same object, and that object is bound to this client.
            var operations = new AdminCenterOperations(this);
            AccessDeviceGroups = operations;
            AccessDevices = operations;
            AccessOrganizations = operations;
            CloudTags = operations;
            Config = operations;
            DeviceGroups = operations;
            Devices = operations;
            Namespaces = operations;
            Organizations = operations;
            Permissions = operations;
            PublicConfig = operations;
            Roles = operations;
            SeedOrganizations = operations;
            SeedUsers = operations;
            Users = operations;
        }

        public Uri BaseUri { get; set; }

        /// <summary>
        /// Null members are left out of request bodies, and dates are written in ISO format as UTC.
        /// </summary>
        public JsonSerializerSettings SerializationSettings { get; } = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        };

        /// <summary>
        /// Reading uses the same date handling but keeps the default null handling.
        /// </summary>
        public JsonSerializerSettings DeserializationSettings { get; } = new JsonSerializerSettings
        {
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        };

        public ServiceClientCredentials Credentials { get; private set; }

        public IAccessDeviceGroups AccessDeviceGroups { get; }

        public IAccessDevices AccessDevices { get; }

        public IAccessOrganizations AccessOrganizations { get; }

        public ICloudTags CloudTags { get; }

        public IConfig Config { get; }

        public IDeviceGroups DeviceGroups { get; }

        public IDevices Devices { get; }

        public INamespaces Namespaces { get; }

        public IOrganizations Organizations { get; }

        public IPermissions Permissions { get; }

        public IPublicConfig PublicConfig { get; }

        public IRoles Roles { get; }

        public ISeedOrganizations SeedOrganizations { get; }

        public ISeedUsers SeedUsers { get; }

        public IUsers Users { get; }

        public void Initialize<TCredentials>(IApiClientInitializer<TCredentials> initializer)
        {
            // A null client from the initializer keeps the current one. Credentials of any type
            // other than ServiceClientCredentials become null, so requests then go out without
            // credential processing.
            HttpClient = initializer.HttpClient ?? HttpClient;
            Credentials = initializer.Credentials as ServiceClientCredentials;
        }

        /// <summary>
        /// Returns the typed body for every envelope status, error statuses included, so failures
        /// show in the envelope rather than as exceptions. The returned response holds the request
        /// and reply, which the caller then owns.
        /// </summary>
        internal async Task<HttpOperationResponse<T>> SendAsync<T>(HttpMethod method, string path, object body, Headers customHeaders, CancellationToken cancellationToken)
        {
            // Trailing slashes are trimmed and exactly one is added, e.g. a base of .../api/ and
            // the path devices give .../api/devices.
            var baseUri = BaseUri.AbsoluteUri.TrimEnd('/');
            var request = new HttpRequestMessage(method, new Uri(baseUri + "/" + path));
            foreach (var header in customHeaders ?? new Headers())
            {
                // Removing first makes a custom header replace any value of that name instead of
                // adding to it. Content headers such as Content-Type are not accepted on request
                // headers and are dropped.
                request.Headers.Remove(header.Key);
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            string requestContent = null;
            if (body != null)
            {
                // The serialized text is kept so the exception below can carry it.
                requestContent = SafeJsonConvert.SerializeObject(body, SerializationSettings);
                request.Content = new StringContent(requestContent, Encoding.UTF8, "application/json");
            }

            if (Credentials != null)
            {
                // Credentials process the finished request, so they see its final URI, headers and
                // body.
                await Credentials.ProcessHttpRequestAsync(request, cancellationToken).ConfigureAwait(false);
            }

            var response = await HttpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
            // The reply is read as text before the status check so that a thrown exception can
            // include it.
            var responseContent = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!EnvelopeStatusCodes.Contains(response.StatusCode))
            {
                var exception = new HttpOperationException($"Operation returned an invalid status code '{response.StatusCode}'")
                {
                    Request = new HttpRequestMessageWrapper(request, requestContent),
                    Response = new HttpResponseMessageWrapper(response, responseContent),
                };
                // The request and reply are disposed before throwing; the exception keeps only the
                // wrappers built from them and the captured texts.
                request.Dispose();
                response.Dispose();
                throw exception;
            }

            // An envelope status with an empty body yields a null Body.
            return new HttpOperationResponse<T>
            {
                Request = request,
                Response = response,
                Body = SafeJsonConvert.DeserializeObject<T>(responseContent, DeserializationSettings),
            };
        }

        /// <summary>
        /// Builds "?name=value&amp;..." from the parameters that are set; a list gives one pair per item.
        /// </summary>
        internal static string Query(params (string Name, object Value)[] parameters)
        {
            // A value that is an IEnumerable<object> expands to one pair per item; anything else,
            // a string included, stays one value. Null values are skipped and each value is
            // URI-escaped. E.g. ("id", 5) and ("tag", new[] { "a b", null }) give ?id=5&tag=a%20b.
            var pairs = from parameter in parameters
                        from value in parameter.Value as IEnumerable<object> ?? new[] { parameter.Value }
                        where value != null
                        select parameter.Name + "=" + Uri.EscapeDataString(value.ToString());
            var query = string.Join("&", pairs);
            // When no value is set, the result is an empty string rather than a lone "?".
            return query.Length == 0 ? string.Empty : "?" + query;
        }
    }
}

// Stand-in for the Valvilio AdminCenter REST API (not available here): a small working replacement bound to
// 127.0.0.1 that serves the organizations, namespaces and cloud-tags routes of AdminCenterOperations.cs with
// in-memory state, one accepted bearer token, and the AdminCenter's {success, errors} envelope.
// Start: AdminCenter.Server <port> <bearer token>; the client's BaseUri is then http://127.0.0.1:<port>/.
namespace AdminCenter.Server
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Valvilio.AdminCenter.Client.Models;

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: AdminCenter.Server <port> <bearer token>");
                return 1;
            }

            using var server = new AdminCenterServer(port, args[1]);
            server.Start();
            Console.WriteLine($"AdminCenter API listening on {server.BaseUri} (Ctrl+C stops it)");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    /// <summary>
    /// The caller (the holder of the token) can access the seeded organization "TelriRa Demo" and the organizations
    /// it creates, but not "Other Organization". Names are unique case-insensitively: organizations overall,
    /// namespaces per organization, cloud tags per namespace. A tag batch holds at most <see cref="MaximumBatchSize"/> tags.
    /// </summary>
    public sealed class AdminCenterServer : IDisposable
    {
        public const int MaximumBatchSize = 500;

        private static readonly StringComparer Names = StringComparer.OrdinalIgnoreCase;

        private readonly HttpListener m_Listener = new HttpListener();
        private readonly string m_Authorization;
        private readonly List<(string Method, Regex Path, Func<Request, object> Handle)> m_Routes;
        private readonly Dictionary<Guid, OrganizationDto> m_Organizations = new Dictionary<Guid, OrganizationDto>();
        private readonly HashSet<Guid> m_Accessible = new HashSet<Guid>();
        private readonly Dictionary<Guid, NamespaceDto> m_Namespaces = new Dictionary<Guid, NamespaceDto>();
        private readonly Dictionary<Guid, CloudTagDto> m_CloudTags = new Dictionary<Guid, CloudTagDto>();

        public AdminCenterServer(int port, string token)
        {
            BaseUri = new Uri($"http://127.0.0.1:{port}/");
            m_Listener.Prefixes.Add(BaseUri.AbsoluteUri);
            m_Authorization = "Bearer " + token;
            m_Accessible.Add(AddOrganization("TelriRa Demo").Id);
            AddOrganization("Other Organization");
            m_Routes = new List<(string, Regex, Func<Request, object>)>
            {
                ("GET", Route("organizations"), r => new ApiResponseOrganizationGetListResponse(new OrganizationGetListResponse(m_Organizations.Values.Where(o => m_Accessible.Contains(o.Id)).ToList()))),
                ("POST", Route("organizations"), r => new ApiResponseOrganizationCreateResponse(new OrganizationCreateResponse(CreateOrganization(r.Read<OrganizationCreateRequest>().Organization)))),
                ("GET", Route("organizations/{id}"), r => new ApiResponseOrganizationGetResponse(new OrganizationGetResponse(Organization(r.Id)))),
                ("PUT", Route("organizations/{id}"), r => new ApiResponseOrganizationUpdateResponse(new OrganizationUpdateResponse(RenameOrganization(Organization(r.Id), r.Read<OrganizationUpdateRequest>().Organization?.Name)))),
                ("DELETE", Route("organizations/{id}"), r => Deleted(() => DeleteOrganization(Organization(r.Id)))),
                ("GET", Route("namespaces"), r => new ApiResponseNamespaceGetListResponse(new NamespaceGetListResponse(ListNamespaces(r.Query)))),
                ("POST", Route("namespaces"), r => new ApiResponseNamespaceCreateResponse(new NamespaceCreateResponse(CreateNamespace(r.Read<NamespaceCreateRequest>().NamespaceProperty)))),
                ("GET", Route("namespaces/{id}"), r => new ApiResponseNamespaceGetResponse(new NamespaceGetResponse(Namespace(r.Id)))),
                ("PUT", Route("namespaces/{id}"), r => new ApiResponseNamespaceUpdateResponse(new NamespaceUpdateResponse(RenameNamespace(Namespace(r.Id), r.Read<NamespaceUpdateRequest>().NamespaceProperty?.Name)))),
                ("DELETE", Route("namespaces/{id}"), r => Deleted(() => DeleteNamespace(Namespace(r.Id)))),
                ("GET", Route("cloudTags"), r => new ApiResponseCloudTagGetListResponse(new CloudTagGetListResponse(ListCloudTags(r.Query["namespaceId"])))),
                ("GET", Route("cloudTags/categories"), r => new ApiResponseCategoryGetListResponse(new CategoryGetListResponse(ListCloudTags(null).SelectMany(t => t.Categories ?? new string[0]).Distinct(Names).ToList()))),
                ("POST", Route("cloudTags/batch"), r => new ApiResponseCloudTagsCreateResponse(new CloudTagsCreateResponse(CreateCloudTags(r.Read<CloudTagsCreateRequest>().CloudTags)))),
                ("PUT", Route("cloudTags/batch"), r => new ApiResponseCloudTagsUpdateResponse(new CloudTagsUpdateResponse(UpdateCloudTags(r.Read<CloudTagsUpdateRequest>().CloudTags)))),
                ("POST", Route("cloudTags/batch/delete"), r => Deleted(() => DeleteCloudTags(r.Read<CloudTagsDeleteRequest>().CloudTagIds?.Select(id => id ?? Guid.Empty)))),
                ("POST", Route("cloudTags"), r => new ApiResponseCloudTagCreateResponse(new CloudTagCreateResponse(CreateCloudTags(new[] { r.Read<CloudTagCreateRequest>().CloudTag }).Single()))),
                ("GET", Route("cloudTags/{id}"), r => new ApiResponseCloudTagGetResponse(new CloudTagGetResponse(CloudTag(r.Id)))),
                ("PUT", Route("cloudTags/{id}"), r => new ApiResponseCloudTagUpdateResponse(new CloudTagUpdateResponse(UpdateCloudTags(new[] { WithId(r.Read<CloudTagUpdateRequest>().CloudTag, r.Id) }).Single()))),
                ("DELETE", Route("cloudTags/{id}"), r => Deleted(() => DeleteCloudTags(new[] { r.Id }))),
            };
        }

        public Uri BaseUri { get; }

        public void Start()
        {
            m_Listener.Start();
            Task.Run(ServeAsync);
        }

        public void Dispose()
        {
            m_Listener.Close();
        }

        private async Task ServeAsync()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_Listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!m_Listener.IsListening)
                {
                    return;
                }

                Serve(context);
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var status = HttpStatusCode.OK;
            object reply;
            try
            {
                reply = Dispatch(context.Request);
            }
            catch (ApiError error)
            {
                status = error.Status;
                reply = new ApiResponseEmptySuccessResponse(null, new[] { new ErrorDto(error.Code, error.Args, error.Field) });
            }
            catch (JsonException)
            {
                status = HttpStatusCode.BadRequest;
                reply = new ApiResponseEmptySuccessResponse(null, new[] { new ErrorDto("InvalidJson", new Dictionary<string, object>()) });
            }
            catch (Exception exception)
            {
                status = HttpStatusCode.InternalServerError;
                reply = new ApiResponseEmptySuccessResponse(null, new[] { new ErrorDto(exception.GetType().Name, new Dictionary<string, object>()) });
            }

            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private object Dispatch(HttpListenerRequest request)
        {
            if (request.Headers["Authorization"] != m_Authorization)
            {
                throw new ApiError(HttpStatusCode.Unauthorized, "Unauthorized", null);
            }

            var path = request.Url.AbsolutePath.Substring(BaseUri.AbsolutePath.Length).TrimEnd('/');
            foreach (var route in m_Routes.Where(r => r.Method == request.HttpMethod))
            {
                var match = route.Path.Match(path);
                if (match.Success)
                {
                    using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
                    var id = match.Groups["id"].Success ? ParseGuid(match.Groups["id"].Value, "id") : Guid.Empty;
                    return route.Handle(new Request(id, request.QueryString, reader.ReadToEnd()));
                }
            }

            throw new ApiError(HttpStatusCode.NotFound, "RouteNotFound", null);
        }

        private OrganizationDto AddOrganization(string name)
        {
            var organization = new OrganizationDto(Guid.NewGuid(), name, childOrganizations: new List<Guid?>(), childDeviceGroups: new List<Guid?>(), cloudTags: new List<Guid?>());
            m_Organizations.Add(organization.Id, organization);
            return organization;
        }

        private OrganizationDto Organization(Guid id)
        {
            if (!m_Organizations.TryGetValue(id, out var organization))
            {
                throw new ApiError(HttpStatusCode.NotFound, "OrganizationNotFound", "organization");
            }

            return m_Accessible.Contains(id) ? organization : throw new ApiError(HttpStatusCode.Forbidden, "NoOrganizationAccess", "organization");
        }

        private OrganizationDto CreateOrganization(OrganizationCreateDto model)
        {
            var parent = model?.ParentOrganization is Guid id && id != Guid.Empty ? Organization(id) : null;
            var organization = AddOrganization(UniqueName(model?.Name, m_Organizations.Values.Select(o => o.Name), "OrganizationAlreadyExists"));
            organization.ParentOrganization = parent?.Id;
            parent?.ChildOrganizations.Add(organization.Id);
            m_Accessible.Add(organization.Id);
            return organization;
        }

        private OrganizationDto RenameOrganization(OrganizationDto organization, string name)
        {
            organization.Name = UniqueName(name, m_Organizations.Values.Where(o => o != organization).Select(o => o.Name), "OrganizationAlreadyExists");
            return organization;
        }

        private void DeleteOrganization(OrganizationDto organization)
        {
            m_Namespaces.Values.Where(n => n.Organization == organization.Id).ToList().ForEach(DeleteNamespace);
            m_Organizations.Remove(organization.Id);
            m_Accessible.Remove(organization.Id);
        }

        private NamespaceDto Namespace(Guid id)
        {
            if (!m_Namespaces.TryGetValue(id, out var @namespace))
            {
                throw new ApiError(HttpStatusCode.NotFound, "NamespaceNotFound", "namespace");
            }

            Organization(@namespace.Organization);
            return @namespace;
        }

        private List<NamespaceDto> ListNamespaces(NameValueCollection query)
        {
            var organization = query["organization"] is string id ? Organization(ParseGuid(id, "organization")).Id : (Guid?)null;
            var names = query.GetValues("namespaceNames");
            return m_Namespaces.Values
                .Where(n => m_Accessible.Contains(n.Organization) && (organization == null || n.Organization == organization))
                .Where(n => names == null || names.Contains(n.Name, Names))
                .ToList();
        }

        private NamespaceDto CreateNamespace(NamespaceCreateDto model)
        {
            var organization = Organization(model?.Organization ?? Guid.Empty);
            var name = UniqueName(model.Name, m_Namespaces.Values.Where(n => n.Organization == organization.Id).Select(n => n.Name), "NamespaceAlreadyExists");
            var now = DateTimeOffset.UtcNow;
            var @namespace = new NamespaceDto(Guid.NewGuid(), organization.Id, now, now, name);
            m_Namespaces.Add(@namespace.Id, @namespace);
            return @namespace;
        }

        private NamespaceDto RenameNamespace(NamespaceDto @namespace, string name)
        {
            @namespace.Name = UniqueName(name, m_Namespaces.Values.Where(n => n.Organization == @namespace.Organization && n != @namespace).Select(n => n.Name), "NamespaceAlreadyExists");
            @namespace.Updated = DateTimeOffset.UtcNow;
            return @namespace;
        }

        private void DeleteNamespace(NamespaceDto @namespace)
        {
            m_CloudTags.Values.Where(t => t.NamespaceProperty == @namespace.Id).ToList().ForEach(t => m_CloudTags.Remove(t.Id));
            m_Namespaces.Remove(@namespace.Id);
        }

        private CloudTagDto CloudTag(Guid id)
        {
            if (!m_CloudTags.TryGetValue(id, out var cloudTag))
            {
                throw new ApiError(HttpStatusCode.NotFound, "CloudTagNotFound", "cloudTag");
            }

            Namespace(cloudTag.NamespaceProperty);
            return cloudTag;
        }

        private List<CloudTagDto> ListCloudTags(string namespaceId)
        {
            var @namespace = namespaceId == null ? (Guid?)null : Namespace(ParseGuid(namespaceId, "namespaceId")).Id;
            return m_CloudTags.Values
                .Where(t => @namespace == null ? m_Accessible.Contains(m_Namespaces[t.NamespaceProperty].Organization) : t.NamespaceProperty == @namespace)
                .ToList();
        }

        /// <summary>
        /// All or nothing: every tag is checked before any is stored.
        /// </summary>
        private List<CloudTagDto> CreateCloudTags(IList<CloudTagCreateDto> models)
        {
            CheckBatch(models);
            var taken = new HashSet<(Guid, string)>(m_CloudTags.Values.Select(t => (t.NamespaceProperty, t.Name.ToUpperInvariant())));
            var now = DateTimeOffset.UtcNow;
            var created = models.Select((m, i) =>
            {
                var @namespace = Namespace(m?.NamespaceProperty ?? Guid.Empty);
                if (string.IsNullOrWhiteSpace(m.Name))
                {
                    throw new ApiError(HttpStatusCode.BadRequest, "Required", $"cloudTags[{i}].name");
                }

                if (!taken.Add((@namespace.Id, m.Name.ToUpperInvariant())))
                {
                    throw new ApiError(HttpStatusCode.BadRequest, "CloudTagAlreadyExists", $"cloudTags[{i}].name", new Dictionary<string, object> { ["name"] = m.Name });
                }

                return new CloudTagDto(Guid.NewGuid(), @namespace.Id, now, now, m.SampleIntervalInSeconds, m.TransferMultiplier, m.Deadband, m.LogValues, m.Name, m.Description, m.Categories ?? new List<string>());
            }).ToList();
            created.ForEach(t => m_CloudTags.Add(t.Id, t));
            return created;
        }

        private List<CloudTagDto> UpdateCloudTags(IList<CloudTagUpdateDto> models)
        {
            CheckBatch(models);
            var pairs = models.Select(m => (Model: m, Tag: CloudTag(m?.Id ?? Guid.Empty))).ToList();
            foreach (var (model, tag) in pairs)
            {
                tag.Description = model.Description;
                tag.SampleIntervalInSeconds = model.SampleIntervalInSeconds;
                tag.TransferMultiplier = model.TransferMultiplier;
                tag.Deadband = model.Deadband;
                tag.LogValues = model.LogValues;
                tag.Categories = model.Categories ?? new List<string>();
                tag.Updated = DateTimeOffset.UtcNow;
            }

            return pairs.Select(p => p.Tag).ToList();
        }

        private void DeleteCloudTags(IEnumerable<Guid> ids)
        {
            var tags = (ids ?? Enumerable.Empty<Guid>()).Select(CloudTag).ToList();
            tags.ForEach(t => m_CloudTags.Remove(t.Id));
        }

        private static void CheckBatch<T>(ICollection<T> models)
        {
            if (models == null || models.Count == 0)
            {
                throw new ApiError(HttpStatusCode.BadRequest, "Required", "cloudTags");
            }

            if (models.Count > MaximumBatchSize)
            {
                throw new ApiError(HttpStatusCode.BadRequest, "TooManyCloudTags", "cloudTags", new Dictionary<string, object> { ["maximum"] = MaximumBatchSize });
            }
        }

        private static string UniqueName(string name, IEnumerable<string> taken, string code)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ApiError(HttpStatusCode.BadRequest, "Required", "name");
            }

            return taken.Contains(name.Trim(), Names) ? throw new ApiError(HttpStatusCode.BadRequest, code, "name", new Dictionary<string, object> { ["name"] = name }) : name.Trim();
        }

        private static CloudTagUpdateDto WithId(CloudTagUpdateDto model, Guid id)
        {
            model ??= new CloudTagUpdateDto();
            model.Id = id;
            return model;
        }

        private static object Deleted(Action delete)
        {
            delete();
            return new ApiResponseEmptySuccessResponse(new object());
        }

        private static Guid ParseGuid(string text, string field)
        {
            return Guid.TryParse(text, out var id) ? id : throw new ApiError(HttpStatusCode.BadRequest, "InvalidId", field);
        }

        private static Regex Route(string template)
        {
            return new Regex("^" + template.Replace("{id}", "(?<id>[^/]+)") + "$", RegexOptions.IgnoreCase);
        }

        private sealed class Request(Guid id, NameValueCollection query, string body)
        {
            public Guid Id { get; } = id;

            public NameValueCollection Query { get; } = query;

            public T Read<T>() where T : new()
            {
                return JsonConvert.DeserializeObject<T>(body) ?? new T();
            }
        }

        private sealed class ApiError(HttpStatusCode status, string code, string field, IDictionary<string, object> args = null) : Exception(code)
        {
            public HttpStatusCode Status { get; } = status;

            public string Code { get; } = code;

            public string Field { get; } = field;

            public IDictionary<string, object> Args { get; } = args ?? new Dictionary<string, object>();
        }
    }
}

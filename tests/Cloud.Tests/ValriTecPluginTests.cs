/*
 * Runs the plug-in's organization, namespace and cloud-tag services against an in-process
 * AdminCenterServer, which the constructor starts on a free loopback port with one shared token.
 * xUnit makes a new class instance for each test, so each test gets its own server, and Dispose
 * stops it. Server tests build their state through OrganizationAsync, which reads the token's
 * single organization, and HallAsync, which creates a "Hall" namespace under it. The parameter
 * tests need no server: they build both parameter providers over an in-memory resource dictionary
 * and run the service's startup handler before reading. The merge and browser tests also run
 * without a server, using the nested IxDeveloper class and objects that answer named members and
 * record their calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using AdminCenter.Server;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.CommunicationChannel;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Progress;
using TelriRa.CommonSystemServices.IO;
using TelriRa.ValriTec.WarpPlugin.Dtos;
using TelriRa.ValriTec.WarpPlugin.Exceptions;
using TelriRa.ValriTec.WarpPlugin.Helpers;
using TelriRa.ValriTec.WarpPlugin.Services;
using TelriRa.ValriTec.WarpPlugin.ValriTecParameters;
using TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Providers;
using TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Services;
using TelriRa.ValriTec.WarpPlugin.Wrappers.AdminCenterClient;
using Valvilio.IXExtension.CloudConfigurationContract;
using Warp.Tests;
using Xunit;

namespace Cloud.Tests
{
    /// <summary>
    /// The ValriTec plug-in's services: organizations, namespaces and cloud tags against the local AdminCenter server,
    /// the cloud parameters, and the merge of the iX tags (from a fake iX Developer) with the cloud tags.
    /// </summary>
    public sealed class ValriTecPluginTests : IDisposable
    {
        /// <summary>
        /// The token the server is started with; the refused-token test shows that a different
        /// string is answered as Unauthorized.
        /// </summary>
        private const string Token = "plugin-token";

        /// <summary>
        /// Started in the constructor and disposed in Dispose, so its lifetime is exactly one test.
        /// </summary>
        private readonly AdminCenterServer m_Server;
        /// <summary>
        /// Built with null lazy dependencies; the tests only call the methods that take the base
        /// URI and token as arguments.
        /// </summary>
        private readonly INamespaceService m_Namespaces;
        private readonly ICloudTagService m_Tags;

        public ValriTecPluginTests()
        {
            // Binding to port 0 lets the operating system pick a free loopback port; the listener
            // is stopped at once so the server can bind that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_Server = new AdminCenterServer(port, Token);
            m_Server.Start();
            // Lazy<T>(null) here is the helper below, which wraps an already-made value, in this
            // case null.
            m_Namespaces = new NamespaceService(new AdminCenterClientNamespacesWrapperProvider(), Lazy<IValriTecParametersService>(null), Lazy<IIxCloudService>(null));
            m_Tags = new CloudTagService(new AdminCenterClientCloudTagsWrapperProvider(), new Log());
        }

        public void Dispose()
        {
            m_Server.Dispose();
        }

        [Fact]
        public async Task OrganizationServiceReadsTheOrganizationsOfTheToken()
        {
            var organizations = await Organizations().RetrieveCloudOrganizationsAsync(m_Server.BaseUri, Token);

            Assert.Equal("TelriRa Demo", Assert.Single(organizations).Name);
        }

        [Fact]
        public async Task NamespaceServiceListsTheNamespaceItCreated()
        {
            var organization = await OrganizationAsync();

            // The returned id is the only link to the new namespace; the listing is searched for
            // it and its name is checked.
            var id = await m_Namespaces.CreateCloudNamespaceAsync(m_Server.BaseUri, Token, organization, "Line 1");

            Assert.Equal("Line 1", (await m_Namespaces.RetrieveCloudNamespacesAsync(m_Server.BaseUri, Token, organization)).Single(n => n.Id == id).Name);
        }

        [Fact]
        public async Task CloudTagServiceUploadsTheTagsIntoTheNamespace()
        {
            var hall = await HallAsync();

            // Device gives the tags names only; after the upload they are read back by the
            // namespace id and sorted, because the server's order is not part of the check.
            await m_Tags.UploadCloudTagsAsync(m_Server.BaseUri, Token, Device("Temperature", "Pressure"), Guid.Empty, hall);

            Assert.Equal(new[] { "Pressure", "Temperature" }, (await m_Tags.RetrieveCloudTagsAsync(m_Server.BaseUri, Token, hall.Id)).Select(t => t.Name).OrderBy(n => n));
        }

        [Fact]
        public async Task LocalParametersOverrideTheEmbeddedOnesOfTheirTypeAndPlaceholdersAreSkipped()
        {
            // GetResourceNames on this dictionary ignores its suffix, so the production provider
            // sees all three entries; "draft" carries the placeholder flag and is expected to be
            // skipped.
            var embedded = new Resources
            {
                ["production"] = "{\"Type\": \"Production\", \"ApiUri\": \"http://127.0.0.1:1/\"}",
                ["staging"] = "{\"Type\": \"Staging\", \"ApiUri\": \"http://127.0.0.1:2/\"}",
                ["draft"] = "{\"placeholder\": true, \"Type\": \"Draft\", \"ApiUri\": \"http://127.0.0.1:3/\"}",
            };

            var log = new Log();
            // Besides the embedded entries, the non-production provider reads local parameters
            // through the real DirectoryService and FileService.
            var parameters = await ParametersAsync(embedded, new DirectoryService(), log);

            // Log keeps only Error messages, so this checks that nothing failed while the
            // providers loaded.
            Assert.Empty(log.Errors);
            // 5080 appears in no embedded entry, so the Production value can only come from the
            // local parameters that the non-production provider read; this is the local value
            // overriding the embedded one of the same type.
            Assert.Equal("http://127.0.0.1:5080/", parameters.GetParameters<IValriTecParameters>("Production").ApiUri.AbsoluteUri);
            Assert.Equal("http://127.0.0.1:2/", parameters.GetParameters<IValriTecParameters>("Staging").ApiUri.AbsoluteUri);
            // The only Draft entry is a placeholder, so no parameters of that type exist.
            Assert.Null(parameters.GetParameters<IValriTecParameters>("Draft"));
        }

        [Fact]
        public async Task MergeOffersTheIxTagsNotYetInTheCloudAndKeepsTheCloudTagsFixed()
        {
            // The data sources differ in case from the cloud tags: "temperature" here against
            // "Temperature" in the cloud.
            var ixTags = await ((IIxCloudService)new IxCloudService(new IxDeveloper("temperature", "Pressure"))).GetIxTags(null);
            var cloudTags = new[] { new CloudTagDto { Id = Guid.NewGuid(), Name = "Temperature" }, new CloudTagDto { Id = Guid.NewGuid(), Name = "Level" } };

            var items = CloudConfigurationHelper.Merge(cloudTags, ixTags);

            // Worked through: cloud Temperature matches the data source "temperature" and is
            // listed selected; cloud-only Level is neither selected nor enabled; Pressure exists
            // only on the data-source side and is listed last, enabled but not selected.
            Assert.Equal(new[] { "Temperature selected", "Level ", "Pressure enabled" }, items.Select(i => $"{i.Name} {(i.IsSelected ? "selected" : "")}{(i.IsEnabled ? "enabled" : "")}"));
        }

        [Fact]
        public async Task ShippedEmbeddedParametersAreFoundAndAreAPlaceholder()
        {
            IAssemblyManifestResourceService resources = new AssemblyManifestResourceService();

            // Looks the resource up by the provider's type name; Single() fails unless exactly one
            // shipped resource matches.
            var json = await resources.GetResourceAsync(resources.GetResourceNames(nameof(ValriTecProductionParametersProvider)).Single());

            // The shipped production parameters contain the placeholder marker, so they are
            // skipped the way "draft" is above.
            Assert.Contains(ValriTecProductionParametersProvider.PlaceholderTrueString, json);
        }

        [Fact]
        public async Task RefusedTokenIsReportedWithTheServersErrorCode()
        {
            var exception = await Assert.ThrowsAsync<ValriTecException>(() => Organizations().RetrieveCloudOrganizationsAsync(m_Server.BaseUri, "other-token"));

            // The message is "<action> failed: <code> : <field>"; with no field it ends in a bare
            // colon.
            Assert.Equal("Reading the organizations failed: Unauthorized :", exception.Message);
        }

        [Fact]
        public async Task SecondNamespaceOfTheSameNameIsRefusedWithCodeAndField()
        {
            var organization = await OrganizationAsync();
            await m_Namespaces.CreateCloudNamespaceAsync(m_Server.BaseUri, Token, organization, "Hall");

            // "HALL" differs from "Hall" only in case, yet it is refused, so the server compares
            // namespace names without regard to case and names the "name" field.
            var exception = await Assert.ThrowsAsync<ValriTecException>(() => m_Namespaces.CreateCloudNamespaceAsync(m_Server.BaseUri, Token, organization, "HALL"));

            Assert.Equal("Creating the namespace failed: NamespaceAlreadyExists : name", exception.Message);
        }

        [Fact]
        public async Task TagAlreadyInTheNamespaceIsRefused()
        {
            var hall = await HallAsync();
            await m_Tags.UploadCloudTagsAsync(m_Server.BaseUri, Token, Device("Temperature"), Guid.Empty, hall);

            var exception = await Assert.ThrowsAsync<ValriTecException>(() => m_Tags.UploadCloudTagsAsync(m_Server.BaseUri, Token, Device("Temperature"), Guid.Empty, hall));

            // The field path points at the first tag of the upload, because that is the tag
            // already in the namespace.
            Assert.Equal("Uploading the tags failed: CloudTagAlreadyExists : cloudTags[0].name", exception.Message);
        }

        [Fact]
        public void CloudTagsTabOfTheNamespaceOpensWithTheTokenEscaped()
        {
            var hall = Guid.NewGuid();
            // On sets the answer for the named member; the browser object only records the calls
            // it gets.
            var parameters = new Fake<IValriTecParametersService>().On("GetBaseUri", _ => new Uri("http://127.0.0.1:5080/"));
            var namespaces = new Fake<INamespaceService>().On("GetNamespace", _ => new CloudNamespaceDto { Id = hall });
            var browser = new Fake<IBrowserService>();

            ((IValriTecBrowserService)new ValriTecBrowserService(Lazy(parameters.Object), Lazy(namespaces.Object), Lazy(browser.Object)))
                .OpenExternalValriTecCloudTagsTabFilteredByNamespace(null, null, "a+b/c=");

            // "a+b/c=" reaches the auth query escaped as a%2Bb%2Fc%3D, and the namespace id goes
            // into the NS filter after the fragment.
            Assert.Equal($"http://127.0.0.1:5080/?auth=a%2Bb%2Fc%3D#/c/tags?NS={hall}", ((Uri)browser.Calls.Single().Args[0]).AbsoluteUri);
        }

        /// <summary>
        /// Also used as a method group, as in providers.Select(Lazy), to wrap each provider.
        /// </summary>
        private static Lazy<T> Lazy<T>(T value) => new Lazy<T>(() => value);

        /// <summary>
        /// Every tag has only a name, and all of them belong to a project named "Panel".
        /// </summary>
        private static CloudDeviceDto Device(params string[] tags) => new CloudDeviceDto { ProjectName = "Panel", CloudTags = tags.Select(name => new CloudTagDto { Name = name }).ToArray() };

        private static async Task<IValriTecParametersService> ParametersAsync(IAssemblyManifestResourceService embedded, IDirectoryService directory, Log log)
        {
            var providers = new IValriTecParametersProvider[]
            {
                new ValriTecProductionParametersProvider(Lazy(embedded), Lazy<ILoggerFacade>(log)),
                new ValriTecNonProductionParametersProvider(Lazy(directory), Lazy<IFileService>(new FileService()), Lazy<ILoggerFacade>(log)),
            };
            // The service gets both providers, each wrapped lazily, and shares the test's log with
            // them.
            var service = new ValriTecParametersService(providers.Select(Lazy), Lazy<ILoggerFacade>(log));
            // The startup handler is awaited before the service is returned, so callers read
            // parameters only after it has run.
            await ((IPortalApplicationLifecycleHandler)service).OnStartup();
            return service;
        }

        private IOrganizationService Organizations()
        {
            // Only the organizations wrapper provider and a progress service that ignores updates
            // are real; every other lazy dependency wraps null.
            return new OrganizationService(Lazy<IAdminCenterClientApiProvider<IAdminCenterClientOrganizationsWrapper>>(new AdminCenterClientOrganizationsWrapperProvider()),
                Lazy<TelriRa.ValriTec.WarpPlugin.Workspace.Services.ISelectOrganizationService>(null), Lazy<IPortalObjectLookupService>(null),
                Lazy<IValriTecParametersService>(null), Lazy<TelriRa.Common.Messages.IMessageService>(null), Lazy<IProgressService>(new Progress()));
        }

        /// <summary>
        /// Single() requires the token to have exactly one organization and throws otherwise.
        /// </summary>
        private async Task<Guid> OrganizationAsync() => (await Organizations().RetrieveCloudOrganizationsAsync(m_Server.BaseUri, Token)).Single().Id;

        /// <summary>
        /// Creates the namespace on every call, so a second call in the same test would be refused
        /// as a duplicate, as the duplicate-name test shows.
        /// </summary>
        private async Task<CloudNamespaceDto> HallAsync()
        {
            var id = await m_Namespaces.CreateCloudNamespaceAsync(m_Server.BaseUri, Token, await OrganizationAsync(), "Hall");
            // The DTO is built from the returned id and the known name instead of being read back
            // from the server.
            return new CloudNamespaceDto { Id = id, Name = "Hall" };
        }

        /// <summary>
        /// Drops every level except Error, whose messages (with or without an exception) are
        /// collected for the tests to inspect.
        /// </summary>
        private sealed class Log : ILoggerFacade
        {
            public readonly List<string> Errors = new List<string>();

            public void Debug(string message, string callerFilePath = null, string callerMemberName = null) { }
            public void Info(string message, string callerFilePath = null, string callerMemberName = null) { }
            public void Warning(string message, string callerFilePath = null, string callerMemberName = null) { }
            public void Error(string message, string callerFilePath = null, string callerMemberName = null) => Errors.Add(message);
            public void Error(string message, Exception exception, string callerFilePath = null, string callerMemberName = null) => Errors.Add(message);
            /// <summary>
            /// Runs the action directly without timing it.
            /// </summary>
            public void TimeAction(Action action) => action();
        }

        private sealed class Progress : IProgressService
        {
            /// <summary>
            /// Never raised; the tests do not follow progress.
            /// </summary>
            public event EventHandler<TaskbarProgressEventArgs> ProgressChanged;

            public void ShowProgress(ProgressInformation progressInformation) { }
        }

        /// <summary>The plug-in's embedded resources, given by name.</summary>
        private sealed class Resources : Dictionary<string, string>, IAssemblyManifestResourceService
        {
            /// <summary>
            /// The indexer throws KeyNotFoundException for a name that is not in the dictionary.
            /// </summary>
            public Task<string> GetResourceAsync(string resourceName) => Task.FromResult(this[resourceName]);

            /// <summary>
            /// The suffix is ignored, and every key is returned.
            /// </summary>
            public IEnumerable<string> GetResourceNames(string suffix) => Keys;
        }

        /// <summary>iX Developer with a generated project whose data sources are the given names, reached through the iX object's external tools.</summary>
        private sealed class IxDeveloper : IAssociatedObjectService, ISupportsExternalTools, ICommunicationChannel<ICloudConfigurationService>, ICloudConfigurationService
        {
            /// <summary>
            /// Data-source names in the order they were given; the batches below keep this order.
            /// </summary>
            private readonly string[] m_DataSources;

            public IxDeveloper(params string[] dataSources) => m_DataSources = dataSources;

            /// <summary>
            /// The class plays every role itself: Start returns ProcessId, GetChannel returns this
            /// same object, and Service returns it again as the configuration service.
            /// </summary>
            public string[] Names => new[] { "ix.dll" };
            public int ProcessId => 7;
            public ICloudConfigurationService Service => this;
            /// <summary>
            /// Returns this object for any TService it implements, and null for any other.
            /// </summary>
            public TService GetAssociated<TService>(IIdentifiable context) where TService : class => this as TService;
            public Task<int> Start(string toolName) => Task.FromResult(ProcessId);
            /// <summary>
            /// The cast goes through object, so it succeeds only for a T that this class implements
            /// and otherwise throws InvalidCastException.
            /// </summary>
            public ICommunicationChannel<T> GetChannel<T>(int processId) => (ICommunicationChannel<T>)(object)this;
            public int GetNumberOfDataSources() => m_DataSources.Length;
            /// <summary>
            /// Example: with three names and a batch size of 2, batch 0 yields the first two and
            /// batch 1 the third; each one is typed "Int16".
            /// </summary>
            public DataSourceDto[] GetDataSources(int batchNumber, int batchSize) => m_DataSources.Skip(batchNumber * batchSize).Take(batchSize).Select(n => new DataSourceDto(n, "Int16")).ToArray();
            public void SetCloudConfiguration(CloudConfigurationDto cloudConfiguration) { }
            public void Close() { }
            public void Abort() { }
            public void Dispose() { }
        }
    }
}

// Stand-in for the store's integration layer (the web service behind WARP's SmartStoreIntegrationLayerBaseUrl setting and
// its HomePage user setting; not available here): a small working replacement bound to 127.0.0.1 that serves what
// StorePackagesService and DocumentService read. The package list is read from the *.package files of a folder, each
// described by its packageinfo (read with the package builder's own serialization) and downloaded from this server;
// the documents of a device are the files in the subfolder of the documents folder named as the device, paged as
// DocumentService pages them (S = 0, 1, 2, ... until HitsEnd reaches TotalHits).
// Start: Store.Server <port> <packages folder> <documents folder>; the portal's base URL is then http://127.0.0.1:<port>/.
namespace Store.Server
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel.Composition.Hosting;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading;
    using Newtonsoft.Json;
    using TelriRa.CommonSystemServices.IO;
    using TelriRa.PackageBuilder.Common;
    using TelriRa.PackageBuilder.PackageModel;
    using TelriRa.PackageBuilder.Serialization;

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3 || !int.TryParse(args[0], out var port) || !Directory.Exists(args[1]) || !Directory.Exists(args[2]))
            {
                Console.Error.WriteLine("usage: Store.Server <port> <packages folder> <documents folder> (both folders must exist)");
                return 1;
            }

            using var server = new StoreServer(port, args[1], args[2]);
            server.Start();
            Console.WriteLine($"Store integration layer listening on {server.BaseUri} (Ctrl+C stops it)");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    /// <summary>
    /// Reads its folders at every request: a package or document put in (or taken out) is listed (or gone) at the next one.
    /// A device's documents are its files in name order, <see cref="PageSize"/> a page.
    /// </summary>
    public sealed class StoreServer : IDisposable
    {
        public const int PageSize = 10;

        private const string PackagesPath = "dsdownload/packages/";
        private const string DocumentsPath = "dsdownload/document/";

        private readonly HttpListener m_Listener = new HttpListener();
        private readonly CompositionContainer m_Container;
        private readonly IExtraTypesImportingSerializationService m_Serialization;
        private readonly string m_PackagesFolder;
        private readonly string m_DocumentsFolder;

        public StoreServer(int port, string packagesFolder, string documentsFolder)
        {
            BaseUri = new Uri($"http://127.0.0.1:{port}/");
            m_Listener.Prefixes.Add(BaseUri.AbsoluteUri);
            m_PackagesFolder = Path.GetFullPath(packagesFolder);
            m_DocumentsFolder = Path.GetFullPath(documentsFolder);
            m_Container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(IExtraTypesImportingSerializationService).Assembly), new AssemblyCatalog(typeof(IFileService).Assembly)));
            m_Serialization = m_Container.GetExportedValue<IExtraTypesImportingSerializationService>();
        }

        public Uri BaseUri { get; }

        public void Start()
        {
            m_Listener.Start();
            m_Listener.BeginGetContext(OnRequest, null);
        }

        public void Dispose()
        {
            m_Listener.Close();
            m_Container.Dispose();
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = m_Listener.EndGetContext(result);
                m_Listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception) when (!m_Listener.IsListening)
            {
                return;
            }

            Serve(context);
        }

        private void Serve(HttpListenerContext context)
        {
            var status = HttpStatusCode.OK;
            var contentType = "application/json; charset=utf-8";
            byte[] body;
            try
            {
                var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Substring(BaseUri.AbsolutePath.Length));
                if (context.Request.HttpMethod != "GET")
                {
                    throw new Refusal(HttpStatusCode.MethodNotAllowed, "only GET is served");
                }

                if (path == PackagesPath)
                {
                    body = Json(ListPackages());
                }
                else if (path == DocumentsPath)
                {
                    body = Json(FindDocuments(context.Request.QueryString));
                }
                else if (path.StartsWith(PackagesPath, StringComparison.Ordinal))
                {
                    body = File.ReadAllBytes(PackageFile(path.Substring(PackagesPath.Length)));
                    contentType = "application/octet-stream";
                }
                else
                {
                    throw new Refusal(HttpStatusCode.NotFound, "no route " + path);
                }
            }
            catch (Exception exception)
            {
                status = exception is Refusal refusal ? refusal.Status : HttpStatusCode.InternalServerError;
                contentType = "text/plain; charset=utf-8";
                body = Encoding.UTF8.GetBytes(exception.Message);
            }

            try
            {
                context.Response.StatusCode = (int)status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception exception) when (exception is HttpListenerException || exception is IOException || exception is ObjectDisposedException)
            {
                // The caller went away or the server stopped: no one is left to answer.
            }
        }

        /// <summary>
        /// The store packages as StorePackagesService reads them. A packageinfo holds no description: it is empty.
        /// </summary>
        private List<object> ListPackages()
        {
            return Directory.GetFiles(m_PackagesFolder, "*.package").OrderBy(file => file, StringComparer.Ordinal).Select(file =>
            {
                var info = ReadPackageInfo(file);
                var download = new Uri(BaseUri, PackagesPath + Uri.EscapeDataString(Path.GetFileName(file))).AbsoluteUri;
                return (object)new
                {
                    Id = info.PimId,
                    ParentId = info.PimParentId,
                    info.Name,
                    Description = string.Empty,
                    info.Version,
                    ContentDownloadUri = download,
                    ItemUrl = download,
                    Created = File.GetLastWriteTimeUtc(file),
                };
            }).ToList();
        }

        /// <summary>
        /// The one packageinfo at the top of the package, as the portal requires when it installs one.
        /// </summary>
        private PortalPackage ReadPackageInfo(string file)
        {
            using var zip = ZipFile.OpenRead(file);
            var infos = zip.Entries.Where(e => e.FullName == e.Name && e.Name.EndsWith(PackageBuilderTexts.PackageInfoFileExtension, StringComparison.OrdinalIgnoreCase)).ToList();
            if (infos.Count != 1)
            {
                throw new InvalidDataException($"{Path.GetFileName(file)} must contain exactly one package info file.");
            }

            using var stream = infos[0].Open();
            return m_Serialization.Deserialize<PortalPackage>(stream);
        }

        private string PackageFile(string name)
        {
            return Directory.GetFiles(m_PackagesFolder, "*.package").FirstOrDefault(file => Path.GetFileName(file) == name)
                ?? throw new Refusal(HttpStatusCode.NotFound, "no package " + name);
        }

        /// <summary>
        /// Page S (from 0) of the documents of device D. A device without a subfolder has no documents; a page past the
        /// last is refused.
        /// </summary>
        private object FindDocuments(NameValueCollection query)
        {
            var device = query["D"];
            if (string.IsNullOrEmpty(device))
            {
                throw new Refusal(HttpStatusCode.BadRequest, "D (the device name) is missing");
            }

            if (!int.TryParse(query["S"], NumberStyles.None, CultureInfo.InvariantCulture, out var page))
            {
                throw new Refusal(HttpStatusCode.BadRequest, "S (the page, from 0) is not a page number");
            }

            var folder = Directory.GetDirectories(m_DocumentsFolder).FirstOrDefault(d => Path.GetFileName(d) == device);
            var files = folder == null ? new List<string>() : Directory.GetFiles(folder).OrderBy(file => file, StringComparer.Ordinal).ToList();
            var start = (long)page * PageSize;
            if (page > 0 && start >= files.Count)
            {
                throw new Refusal(HttpStatusCode.BadRequest, $"{device} has no page {page}");
            }

            var hits = files.Skip((int)start).Take(PageSize).Select(file => new
            {
                DocType = Path.GetExtension(file).TrimStart('.').ToUpperInvariant(),
                Name = Path.GetFileNameWithoutExtension(file),
                Description = Path.GetFileName(file),
                Date = File.GetLastWriteTimeUtc(file).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                SpID = Path.GetFileName(file),
            }).ToList();
            return new
            {
                NoDocumentsMessage = files.Count == 0 ? $"No documents for {device}." : null,
                HitsStart = hits.Count == 0 ? 0 : start + 1,
                HitsEnd = start + hits.Count,
                HasDocPages = files.Count > PageSize,
                Hits = hits,
                TotalHits = files.Count,
            };
        }

        private static byte[] Json(object value)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
        }

        private sealed class Refusal(HttpStatusCode status, string message) : Exception(message)
        {
            public HttpStatusCode Status { get; } = status;
        }
    }
}

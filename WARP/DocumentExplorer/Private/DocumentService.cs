/*
 * Turns the current selection into a set of per-device document requests and fetches the documents
 * for them from a web API. Selection changes, or an explicit SetDocumentContext call, replace
 * DocumentContexts, which raises PropertyChanged so listeners can call UpdateAsync. UpdateAsync
 * walks the contexts in order and takes each device's documents from the cache when present.
 * Otherwise it pulls them page by page over HTTP and caches them, and it merges everything into
 * one list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web;
using TelriRa.AutomationPortal.Api.Bom;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Selection;
using TelriRa.AutomationPortal.Packages;
using Newtonsoft.Json;

namespace TelriRa.AutomationPortal.DocumentExplorer.Private
{
    [Export(typeof(IDocumentService))]
    internal class DocumentService : IDocumentService, INotifyPropertyChanged
    {
        private readonly IGlobalSelectionService _globalSelectionService;
        private readonly IBomService _bomService;
        private readonly IDocumentCache _documentCache;
        private readonly IStoreService _storeService;
        private IEnumerable<IDocumentRequest> _documentContexts;
        private IPortalObject _portalObject;
        private readonly ILoggerFacade _logger;

        public event PropertyChangedEventHandler PropertyChanged;

        [ImportingConstructor]
        public DocumentService(
            IGlobalSelectionService globalSelectionService,
            IBomService bomService,
            IDocumentCache documentCache,
            IStoreService storeService,
            ILoggerFacade logger)
        {
            _globalSelectionService = globalSelectionService;
            _logger = logger;
            _bomService = bomService;
            // Subscribing here means every selection change from construction on rebuilds
            // DocumentContexts.
            _globalSelectionService.SelectionChanged += TreeView_SelectionChanged;
            _storeService = storeService;
            _documentCache = documentCache;
        }

        public void SetDocumentContext(IDevice device)
        {
            // A null device leaves the current contexts unchanged, unlike a selection with no
            // device, which clears them.
            if (device == null) return;

            DocumentContexts = new List<IDocumentRequest>
            {
                new DocumentRequest(device.Name)
            };
        }

        private void TreeView_SelectionChanged(object sender, EventArgs e)
        {
            // We list documents based on selected device and its  children
            var selectedObject = _globalSelectionService.PrimarySelection;
            var portalApp = selectedObject?.Device;

            // With nothing selected, or a selection without a device, contexts become empty, so
            // UpdateAsync then returns an empty list.
            if (selectedObject == null ||
                portalApp == null)
            {
                DocumentContexts = Array.Empty<DocumentRequest>();
                return;
            }

            if (_portalObject == selectedObject) return;

            // The selected object's own device comes first, followed by one request per
            // sub-object's device.
            var documentRequests = new List<IDocumentRequest>
            {
                new DocumentRequest(selectedObject.Device.Name)
            };
            var hasChildren = selectedObject as IHasSubPortalObjects;
            if (hasChildren != null)
            {
                // Concat and Select are deferred, so SubPortalObjects is read each time the
                // contexts are enumerated, such as in UpdateAsync, not when this line runs.
                DocumentContexts = documentRequests.Concat(hasChildren.SubPortalObjects.Select(x => new DocumentRequest(x.Device.Name)));
            }
            else
            {
                DocumentContexts = documentRequests;
            }
        }

        public IEnumerable<IDocumentRequest> DocumentContexts
        {
            get { return _documentContexts; }
            set
            {
                _documentContexts = value;
                OnPropertyChanged(nameof(DocumentContexts));
            }
        }

        public async Task<List<Document>> UpdateAsync()
        {
            var response = new List<Document>();

            if (DocumentContexts != null)
            {
                foreach (var documentContext in DocumentContexts)
                {
                    // Contexts with a null or empty device name are skipped and add nothing to the
                    // result.
                    if (string.IsNullOrEmpty(documentContext.DeviceName)) continue;

                    // A cache hit skips the HTTP requests entirely for that device.
                    if (_documentCache.HasCachedDocuments(documentContext.DeviceName))
                    {
                        response.AddRange(_documentCache.GetDocuments(documentContext.DeviceName));
                        continue;
                    }

                    try
                    {
                        var downloadProgressReporter = new DownloadProgressMessageHandler(new DocumentProgressHandler());
                        {
                            using (var client = HttpClientFactory.Create(downloadProgressReporter))
                            {
                                client.DefaultRequestHeaders.Accept.Clear();
                                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                                var hitsStart = 0;
                                DocumentResponse documentResponse;
                                var deviceDocuments = new List<Document>();
                                // We need this loop do handle pagination if we have a lot of results that needs to
                                //  be returned in multiple JSON responses
                                do
                                {
                                    // Joins the base URL and API path, then adds the URL-encoded
                                    // device name as D and the page counter as S; hitsStart++
                                    // sends 0 on the first request, then 1, 2 and so on.
                                    var url = string.Format("{0}{1}?D={2}&S={3}",
                                                            _storeService.WelderaUrl,
                                                            _storeService.DocumentsApiPath,
                                                            HttpUtility.UrlEncode(documentContext.DeviceName),
                                                            hitsStart++);
                                    using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url))
                                    using (HttpResponseMessage httpResponse = await client.SendAsync(request))
                                    {
                                        // A non-success status throws here and ends the whole
                                        // update in the catch below.
                                        httpResponse.EnsureSuccessStatusCode();
                                        var documentsInDevice = new List<Document>();
                                        documentResponse = JsonConvert.DeserializeObject<DocumentResponse>(new System.IO.StreamReader(httpResponse.Content.ReadAsStreamAsync().Result).ReadToEnd());
                                        documentsInDevice.AddRange(documentResponse.Hits);
                                        // Hits go both into the overall result and into the
                                        // per-device list that is cached after the last page.
                                        response.AddRange(documentsInDevice);
                                        deviceDocuments.AddRange(documentsInDevice);
                                    }
                                }
                                while (documentResponse.HitsEnd < documentResponse.TotalHits);
                                // Reached only once HitsEnd is no longer below TotalHits; for
                                // example, a first page ending at 50 of 120 hits triggers a
                                // request with S=1, and the loop stops once a page ends at 120. A
                                // device whose download fails is never cached.
                                _documentCache.AddDocuments(documentContext.DeviceName, deviceDocuments);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any failure, whether HTTP, status or JSON, logs a warning and returns
                        // what has been gathered so far, including earlier pages of the failing
                        // device; later contexts are not queried.
                        _logger.Warning(string.Format(Resources.Strings.Api__DocumentWebServiceConnectToWebApiFailedDetailed, ex.Message), Resources.Strings.Category_General, Background.HomePage.URL_ERROR_ID);
                        return response;
                    }
                }


            }

            return response;
        }

        /// <summary>
        /// Copying the handler to a local keeps a subscriber removed between the null check and the
        /// call from causing a NullReferenceException.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Carries only the device name, which UpdateAsync uses as the D query value and as the cache
    /// key.
    /// </summary>
    class DocumentRequest : IDocumentRequest
    {
        private string
            _deviceName,
            _eanCode;

        public DocumentRequest(string deviceName)
        {
            DeviceName = deviceName;
        }

        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }
    }

    class DocumentProgressHandler : IProgressReporter
    {
        public void ReportProgress(int value, int max)
        {
        }
    }
}

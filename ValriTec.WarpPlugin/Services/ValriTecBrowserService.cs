/*
 * Opens the ValriTec web page in an external browser, either at its base address or at the cloud
 * tags tab filtered to one namespace with an access token in the query. Both methods get the base
 * URI from the parameters service and pass a URI to the browser service. The filtered method also
 * looks up the namespace and returns quietly if either lookup gives nothing.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Services;
using TelriRa.ValriTec.WarpPlugin.Workspace;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Interfaces;

namespace TelriRa.ValriTec.WarpPlugin.Services
{
    /// <summary>
    /// Service for the Acirro + browser integration.
    /// </summary>
    [Export(typeof(IValriTecBrowserService))]
    internal class ValriTecBrowserService : IValriTecBrowserService
    {
        /// <summary>
        /// Lazy imports delay creating each service until its Value is first read in a method.
        /// </summary>
        private readonly Lazy<IValriTecParametersService> valriTecParametersService;
        private readonly Lazy<INamespaceService> namespaceService;
        private readonly Lazy<IBrowserService> browserService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValriTecBrowserService"/> class.
        /// </summary>
        /// <param name="valriTecParametersService">ValriTecParametersService service.</param>
        /// <param name="namespaceService">NamespaceService service.</param>
        /// <param name="browserService"><see href="BrowserService">BrowserService</see>.</param>
        [ImportingConstructor]
        public ValriTecBrowserService(
            Lazy<IValriTecParametersService> valriTecParametersService,
            Lazy<INamespaceService> namespaceService,
            Lazy<IBrowserService> browserService)
        {
            this.valriTecParametersService = valriTecParametersService;
            this.namespaceService = namespaceService;
            this.browserService = browserService;
        }

        /// <inheritdoc/>
        void IValriTecBrowserService.OpenExternalValriTec(ICloudPortalObject cloudPortalObject)
        {
            var uri = this.valriTecParametersService.Value.GetBaseUri(cloudPortalObject);
            this.browserService.Value.OpenExternal(uri);
        }

        /// <inheritdoc/>
        void IValriTecBrowserService.OpenExternalValriTecCloudTagsTabFilteredByNamespace(ICloudPortalObject cloudPortalObject, IPortalObject ixPortalObject, string accessToken)
        {
            var uri = this.valriTecParametersService.Value.GetBaseUri(cloudPortalObject);
            if (uri == null || string.IsNullOrWhiteSpace(uri.AbsoluteUri))
            {
                return;
            }

            var ns = this.namespaceService.Value.GetNamespace(ixPortalObject);
            // A missing namespace and one with an empty Id both become Guid.Empty, so one check
            // covers both cases.
            var namespaceId = ns?.Id ?? Guid.Empty;
            if (namespaceId == Guid.Empty)
            {
                return;
            }

            var filteredByNamespaceUri = new Uri(uri, $"?auth={Uri.EscapeDataString(accessToken)}#/c/tags?NS={namespaceId}");
            this.browserService.Value.OpenExternal(filteredByNamespaceUri);
        }
    }
}

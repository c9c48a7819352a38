/*
 * Fetches the store's package list over HTTP once and exposes it as a shared task; failures give
 * an empty array and a user-visible warning. The request starts in the constructor, so every read
 * of StorePackages returns the same task. CreateStorePackages maps portal package models to store
 * records without network access.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Packages.Models;
using TelriRa.Common.Messages;
using TelriRa.Localization;

namespace TelriRa.AutomationPortal.Packages
{
    [Export(typeof(IStorePackagesService))]
    class StorePackagesService : IStorePackagesService
    {
        private readonly IStoreService storeService;
        private readonly ILoggerFacade logger;
        private readonly IMessageService messageService;
        /// <summary>
        /// Assigned once in the constructor and never replaced, so the request runs a single time
        /// per service instance.
        /// </summary>
        private readonly Task<IEnumerable<StorePackage>> storePackages;

        [ImportingConstructor]
        public StorePackagesService(IStoreService storeService, ILoggerFacade logger, IMessageService messageService)
        {
            this.storeService = storeService;
            this.logger = logger;
            this.messageService = messageService;

            // Runs synchronously up to the first await, then finishes in the background; the
            // constructor does not wait for it.
            this.storePackages = GetStorePackagesAsync();
        }

        public Task<IEnumerable<StorePackage>> StorePackages
        {
            get => storePackages;
        }

        private async Task<IEnumerable<StorePackage>> GetStorePackagesAsync()
        {
            using (var client = new HttpClient())
            {
                logger.Debug("Calling store integration layer baseUrl: '" + this.storeService.StoreIntegrationLayerBaseUrl, nameof(StorePackagesService), nameof(GetStorePackagesAsync));
                client.BaseAddress = new Uri(this.storeService.StoreIntegrationLayerBaseUrl);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                try
                {
                    // ConfigureAwait(false) lets the continuation run without returning to the
                    // caller's synchronization context.
                    HttpResponseMessage response = await client.GetAsync(this.storeService.StorePackagesApiPath).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        var storePackages = await response.Content.ReadAsAsync<StorePackage[]>();
                        // The array is already read at this point; ordering by name is applied
                        // lazily when enumerated.
                        return storePackages.OrderBy(b => b.Name);
                    }
                    else
                        logger.Warning(string.Format("Failed to connect to store. Statuscode: {0}, Reason: {1}.", response.StatusCode, response.ReasonPhrase), nameof(StorePackagesService), nameof(GetStorePackagesAsync));
                }
                catch (Exception ex)
                {
                    this.logger.Error(ApplicationTexts.LoadPackagesFromSmartStoreFailedMessage, ex, nameof(StorePackagesService), nameof(GetStorePackagesAsync));
                }

                // Reached after a non-success status or any exception in the try, so callers get
                // an empty list rather than null.
                this.messageService.AddMessage(ApplicationTexts.PackagesView, ApplicationTexts.LoadPackagesFromSmartStoreFailedMessage, LogLevel.Warning);
                return new StorePackage[0];
            }
        }

        public List<StorePackage> CreateStorePackages(IEnumerable<PortalPackageModel> packages)
        {
            // Only ids, name and version are copied; Description, download URI, item URL and
            // Created keep their defaults.
            return packages.Select(p => new StorePackage() { Id = p.PimId, ParentId = p.PimParentId, Name = p.Name, Version = p.Version }).ToList();
        }
    }
}

/*
 * Builds catalog device view models through a MEF export. The container supplies eight services to
 * the importing constructor, and Provide reloads the device by its id and hands the new view model
 * those services plus a lookup delegate. The view model therefore holds the freshly fetched device
 * rather than the caller's instance, and can fetch other devices itself through GetDevice.
 */
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Data;
using TelriRa.AutomationPortal.Workspace;
using TelriRa.AutomationPortal.DocumentExplorer;
using TelriRa.AutomationPortal.Packages;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.ProductCatalog.Private.ViewModels
{
    [Export(typeof(IProductCatalogDeviceViewModelProvider))]
    internal class ProductCatalogDeviceViewModelProvider : IProductCatalogDeviceViewModelProvider
    {
        private readonly IDeviceService _deviceService;
        private readonly IPortalObjectCreatorService _portalObjectCreatorService;
        private readonly IWorkspaceService _workspaceService;
        private readonly IDocumentService _documentService;
        private readonly IPackageService _packageService;
        private readonly IRepository<IPortalObject> _portalObjectRepository;
        private readonly IDeviceInformationService _deviceInformationService;
        private readonly ILoggerFacade _logger;

        /// <summary>
        /// The container calls this constructor and fills every parameter. The fields are only
        /// copied here and never reassigned, so one provider passes the same service references to
        /// each view model it builds.
        /// </summary>
        [ImportingConstructor]
        public ProductCatalogDeviceViewModelProvider(IDeviceService deviceService,
            IPortalObjectCreatorService portalObjectCreatorService,
            IWorkspaceService workspaceService,
            IDocumentService documentService,
            IPackageService packageService,
            IRepository<IPortalObject> portalObjectRepository,
            IDeviceInformationService deviceInformationService,
            ILoggerFacade logger)
        {
            _deviceService = deviceService;
            _documentService = documentService;
            _workspaceService = workspaceService;
            _portalObjectRepository = portalObjectRepository;
            _portalObjectCreatorService = portalObjectCreatorService;
            _logger = logger;
            _packageService = packageService;
            _deviceInformationService = deviceInformationService;
        }

        public ProductCatalogDeviceViewModel Provide(IDevice device)
        {
            // Only device.Id is read from the argument, so a null device throws here. The device
            // is fetched again with hidden devices excluded, and GetDevice is passed as a method
            // group so the view model can later choose includeHidden on each call.
            return new ProductCatalogDeviceViewModel(GetDevice(device.Id, false),
                _portalObjectCreatorService, GetDevice, _workspaceService, _documentService, _packageService, _portalObjectRepository, _deviceInformationService, _logger);
        }

        private IDevice GetDevice(string id, bool includeHidden)
        {
            return _deviceService.Get(id, includeHidden);
        }
    }
}

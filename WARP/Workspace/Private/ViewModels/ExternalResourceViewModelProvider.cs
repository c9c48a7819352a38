/*
 * Supplies ExternalResourceViewModel instances as the MEF export of
 * IExternalResourceViewModelProvider. It holds the four services each view model needs and passes
 * them on, so every view model from this provider shares them.
 */
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalResources;
using TelriRa.AutomationPortal.Api.StringTemplate;
using TelriRa.CommonSystemServices.Assertion;
using TelriRa.CommonSystemServices.IO;
using Cinch;
using Microsoft.Practices.Prism.Logging;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    [Export(typeof(IExternalResourceViewModelProvider))]
    internal 
        class
        ExternalResourceViewModelProvider : IExternalResourceViewModelProvider
    {
        readonly ILoggerFacade logger;
        readonly IMessageBoxService messageBoxService;
        readonly IProcessService processService;
        readonly IStringVariablesService stringVariablesService;

        [ImportingConstructor]
        public ExternalResourceViewModelProvider(ILoggerFacade logger, IMessageBoxService messageBoxService, IProcessService processService, IStringVariablesService stringVariablesService)
        {
            this.logger = logger;
            this.messageBoxService = messageBoxService;
            this.processService = processService;
            this.stringVariablesService = stringVariablesService;
        }

        /// <summary>
        /// Only externalResource is asserted here. device may be null and becomes the view model's
        /// portal object for argument expansion. The view model's own constructor asserts the other
        /// services.
        /// </summary>
        public ExternalResourceViewModel Provide(IExternalResource externalResource, IPortalObject device)
        {
            Assert.IsNotNull(externalResource, nameof(externalResource));
            
            return new ExternalResourceViewModel(this.logger, this.messageBoxService, this.processService, externalResource, device, stringVariablesService);
        }
    }
}

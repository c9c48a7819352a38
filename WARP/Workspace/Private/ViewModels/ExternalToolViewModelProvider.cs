/*
 * Creates ExternalToolViewModel instances as the MEF export of IExternalToolViewModelProvider.
 * Each one gets the same logger and message box services, and the caller supplies the tool and its
 * build command.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.CommonSystemServices.Assertion;
using Cinch;
using Microsoft.Practices.Prism.Logging;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    [Export(typeof(IExternalToolViewModelProvider))]
    internal 
        class
        ExternalToolViewModelProvider : IExternalToolViewModelProvider
    {
        readonly ILoggerFacade logger;
        readonly IMessageBoxService messageBoxService;
        readonly IRememberChoiceMessageBoxService rememberChoiceMessageBoxService;

        [ImportingConstructor]
        public ExternalToolViewModelProvider(ILoggerFacade logger, IMessageBoxService messageBoxService, IRememberChoiceMessageBoxService rememberChoiceMessageBoxService)
        {
            this.logger = logger;
            this.messageBoxService = messageBoxService;
            this.rememberChoiceMessageBoxService = rememberChoiceMessageBoxService;
        }

        /// <summary>
        /// Both caller arguments are asserted before construction. The MEF-supplied services are
        /// not checked here, and the view model asserts the logger and message box service but not
        /// the remember-choice service.
        /// </summary>
        public IExternalToolViewModel Provide(IExternalTool externalTool, IAsyncCommand<System.Type[]> build)
        {
            Assert.IsNotNull(externalTool, nameof(externalTool));
            Assert.IsNotNull(build, nameof(build));
            
            return new ExternalToolViewModel(this.logger, this.messageBoxService, externalTool, build, rememberChoiceMessageBoxService);
        }
    }
}

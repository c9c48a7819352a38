/*
 * A view model that opens an external tool, with a build first when needed. OpenToolCommand runs
 * OpenTool asynchronously and is enabled while the tool has no buildable item or that item is not
 * building. If the tool needs a build, a yes/no/cancel choice is asked or taken from storage, and
 * then the supplied build command may run for the tool's buildable type. The tool is opened
 * afterwards, and an OpenExternalToolException is logged and shown as an error.
 */
using System;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.CommonSystemServices.Assertion;
using Cinch;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
        internal 
        class
        ExternalToolViewModel : ViewModelBase, IExternalToolViewModel
            {
        readonly ILoggerFacade logger;
        readonly IMessageBoxService messageBoxService;
        readonly IExternalTool externalTool;
        readonly IAsyncCommand<Type[]> build;
        readonly AsyncDelegateCommand openToolCommand;
        readonly IRememberChoiceMessageBoxService rememberChoiceMessageBoxService;

        public ExternalToolViewModel(ILoggerFacade logger, IMessageBoxService messageBoxService, IExternalTool externalTool, IAsyncCommand<Type[]> build, IRememberChoiceMessageBoxService rememberChoiceMessageBoxService)
        {
            Assert.IsNotNull(logger, nameof(logger));
            Assert.IsNotNull(build, nameof(build));
            Assert.IsNotNull(externalTool, nameof(externalTool));
            Assert.IsNotNull(messageBoxService, nameof(messageBoxService));

            this.logger = logger;
            this.messageBoxService = messageBoxService;
            this.externalTool = externalTool;
            this.build = build;
            // The can-execute lambda reads Buildable on every check. A tool without a buildable
            // item is always enabled, and one with an item is disabled while IsBuilding is true.
            this.openToolCommand = new AsyncDelegateCommand(OpenTool, () => this.externalTool.Buildable == null || !this.externalTool.Buildable.IsBuilding);
            this.rememberChoiceMessageBoxService = rememberChoiceMessageBoxService;
        }

        public IAsyncCommand OpenToolCommand => this.openToolCommand;

        public string Name => this.externalTool.Name;
        public string IconImageSource => this.externalTool.IconImageSource;

        private async Task OpenTool()
        {
            if (this.externalTool.IsBuildRequired)
            {
                var result = this.rememberChoiceMessageBoxService.ShowYesNoCancelOrGetStoredChoice("GenerateProject", TelriRa.Localization.ApplicationTexts.ExternalToolGenerateQuestion, TelriRa.Localization.ApplicationTexts.ExternalToolGenerateProjectBeforeOpen);
                
                // A null result means Cancel and returns without opening the tool. Otherwise the
                // build runs unless the project already exists and the answer was No. With
                // ProjectCreated false, No still builds; with ProjectCreated true, No skips
                // straight to opening; Yes always builds.
                if (result.HasValue)
                {   
                    if (!this.externalTool.ProjectCreated || result == true)
                    {
                        // The build command gets a one-element array holding only this tool's
                        // supported buildable type, and opening waits until the build completes.
                        await this.build.ExecuteAsync(new Type[]
                        {
                            this.externalTool.SupportedBuildableType
                        });
                    }
                }
                else
                {
                    return; // Cancelled
                }
            }

            try
            {
                // Only OpenExternalToolException is caught. Any other exception, from opening or
                // from the build above, escapes to the async command.
                await this.externalTool.OpenAsync();
            }
            catch (OpenExternalToolException exception)
            {
                this.logger.Error("Open tool picked up OpenExternalToolException, will display message box", exception, nameof(ExternalToolViewModel), nameof(OpenExternalToolException));
                this.messageBoxService.ShowError(exception.Message);
            }
        }
    }
}

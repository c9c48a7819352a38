/*
 * A context menu entry that launches an external resource attached to a device. The constructor
 * checks its services and wraps OpenBrowser in a Prism DelegateCommand, exposed as
 * OpenResourceCommand. Running the command starts the resource's AbsoluteUri through the process
 * service, with arguments whose variables are expanded for the given portal object. A start
 * failure of one of three exception kinds is logged and shown to the user as an error message
 * instead of being thrown.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalResources;
using TelriRa.AutomationPortal.Api.StringTemplate;
using TelriRa.CommonSystemServices.Assertion;
using TelriRa.CommonSystemServices.IO;
using TelriRa.Common.Mvvm;
using TelriRa.Localization;
using Cinch;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;


namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    
        internal 
        class
        ExternalResourceViewModel : TelriRa.Common.Mvvm.ViewModelBase
    {
        readonly ILoggerFacade logger;
        readonly IMessageBoxService messageBoxService;
        readonly IExternalResource externalResource;
        readonly IPortalObject portalObject;
        readonly DelegateCommand openResourceCommand;
        readonly IStringVariablesService stringVariablesService;
        readonly IProcessService processService;


        public ICommand OpenResourceCommand
        {
            get { return this.openResourceCommand; }
        }

        public string DisplayName
        {
            // The localized format text gets two arguments, the resource's display name and its
            // context menu id, and the format text decides where each one appears.
            get { return string.Format(ApplicationTexts.OpenExternalResource, this.externalResource.DisplayName, this.externalResource.ContextMenuId); }
        }

        /// <summary>
        /// portalObject is the one argument that is not asserted, so it may be null. It is stored
        /// as given and used later when the arguments are expanded.
        /// </summary>
        public ExternalResourceViewModel(ILoggerFacade logger, IMessageBoxService messageBoxService, IProcessService processService, IExternalResource externalResource, IPortalObject portalObject, IStringVariablesService stringVariablesService)
        {
            Assert.IsNotNull(logger, nameof(logger));
            Assert.IsNotNull(messageBoxService, nameof(messageBoxService));
            Assert.IsNotNull(processService, nameof(processService));
            Assert.IsNotNull(externalResource, nameof(externalResource));
            Assert.IsNotNull(stringVariablesService, nameof(stringVariablesService));

            this.logger = logger;
            this.messageBoxService = messageBoxService;
            this.processService = processService;
            this.externalResource = externalResource;
            this.stringVariablesService = stringVariablesService;
            this.portalObject = portalObject;

            // No can-execute delegate is given, so the command is always enabled.
            this.openResourceCommand = new DelegateCommand(OpenBrowser);
        }

        private void OpenBrowser()
        {
            try
            {

                string args = null;

                // The same AbsoluteUri is both the program to start and, through
                // Path.GetDirectoryName, the source of the working directory. For example, a
                // resource at C:\Tools\app.exe runs in C:\Tools.
                ProcessStartInfo processStartInfo = new ProcessStartInfo(this.externalResource.AbsoluteUri) { WorkingDirectory = System.IO.Path.GetDirectoryName(this.externalResource.AbsoluteUri) };

                // Expansion happens each time the command runs, not once when the view model is
                // built.
                args = this.stringVariablesService.ExpandVariables(this.externalResource.Arguments, this.portalObject);

                processStartInfo.Arguments = args;

                this.processService.Start(processStartInfo);
            }
            catch (System.ComponentModel.Win32Exception win32Exception)
            {
                // Only these three exception kinds become a log entry and an error box. Any other
                // exception from the expansion or the start escapes the command.
                OpenBrowserOnException(win32Exception);
            }
            catch (System.InvalidOperationException invalidOperationException)
            {
                OpenBrowserOnException(invalidOperationException);
            }
            catch (System.IO.FileNotFoundException fileNotFoundException)
            {
                OpenBrowserOnException(fileNotFoundException);
            }
        }

        private void OpenBrowserOnException(Exception exception)
        {
            // The log entry names OpenBrowser as the method and includes the URI and the exception
            // message, while the user sees only a fixed localized text.
            this.logger.Error(string.Format(DebugTexts.FailedStartResourceDebug, this.externalResource.AbsoluteUri, exception.Message), exception, nameof(ExternalResourceViewModel), nameof(OpenBrowser));
            this.messageBoxService.ShowError(ApplicationTexts.OpenExternalResourceErrorMessage);
        }
    }
}

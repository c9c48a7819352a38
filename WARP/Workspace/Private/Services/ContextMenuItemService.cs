namespace TelriRa.AutomationPortal.Workspace.Private.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Logging;
    using TelriRa.AutomationPortal.Api.Menu;
    using TelriRa.AutomationPortal.Api.Project;
    using TelriRa.AutomationPortal.Workspace.Private.ViewModels;
    using TelriRa.Common.Messages;

    using Microsoft.Practices.Prism.Commands;

    /// <summary>
    /// Service used to create context menu items.
    /// </summary>
    [Export(typeof(IContextMenuItemService))]
    internal class ContextMenuItemService : IContextMenuItemService
    {
        /// <summary>
        /// Portal project operations.
        /// </summary>
        private readonly IProjectOperationsService projectOperationsService;

        /// <summary>
        /// Portal project properties.
        /// </summary>
        private readonly IProjectPropertiesService projectPropertiesService;

        /// <summary>
        /// Message service used to show messages.
        /// </summary>
        private readonly IMessageService messageService;

        /// <summary>
        /// Logger facade for logging.
        /// </summary>
        private readonly ILoggerFacade loggerFacade;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuItemService"/> class.
        /// </summary>
        /// <param name="projectOperationsService">The <see cref="IProjectOperationsService"/> interface.</param>
        /// <param name="projectPropertiesService">The <see cref="IProjectPropertiesService"/> interface.</param>
        /// <param name="messageService">The <see cref="IMessageService"/> interface.</param>
        /// <param name="loggerFacade">The <see cref="ILoggerFacade"/> interface.</param>
        [ImportingConstructor]
        public ContextMenuItemService(
            IProjectOperationsService projectOperationsService,
            IProjectPropertiesService projectPropertiesService,
            IMessageService messageService,
            ILoggerFacade loggerFacade)
        {
            this.projectOperationsService = projectOperationsService;
            this.projectPropertiesService = projectPropertiesService;
            this.messageService = messageService;
            this.loggerFacade = loggerFacade;
        }

        /// <summary>
        /// Creates context menu items based on the supplied <paramref name="supportedMenuItemTarget"/>.
        /// </summary>
        /// <param name="portalObject">The <see cref="IPortalObject"/> whose device menu items and commands are used.</param>
        /// <param name="supportedMenuItemTarget">All <see cref="IMenuItemInfo"/> with a <see cref="MenuItemTarget"/> equal to this parameter will be included.</param>
        /// <param name="saveBeforeExecute">True if the current project should be saved before the command execution; otherwise false.</param>
        /// <returns><see cref="ContextMenuItemViewModel"/> corresponding to the supplied parameters.</returns>
        public IEnumerable<ContextMenuItemViewModel> CreateContextMenuItemViewModels(
            IPortalObject portalObject,
            MenuItemTarget supportedMenuItemTarget,
            bool saveBeforeExecute = true)
        {
            var contextMenuItemViewModels = new List<ContextMenuItemViewModel>();
            // With no menu item for this target, an empty sequence is returned before any commands
            // are gathered.
            var menuItems = portalObject.Device.MenuItems.Where(menuItem => menuItem.Target == supportedMenuItemTarget).ToList();
            if (menuItems.Any() == false)
            {
                return Enumerable.Empty<ContextMenuItemViewModel>();
            }

            // Only commands that support this portal object are candidates. A menu item whose
            // command exists but rejects the object is therefore logged as having no command and
            // left out.
            var commands = portalObject.Device.Commands.Where(command => command.SupportsTarget(portalObject)).ToList();
            foreach (var menuItem in menuItems)
            {
                // Names match case-insensitively under the invariant culture, and the first match
                // wins when names repeat.
                var command = commands.FirstOrDefault(item => item.Name.Equals(menuItem.Command, StringComparison.InvariantCultureIgnoreCase));
                if (command is null)
                {
                    this.loggerFacade.Error(
                        $"The menu item {portalObject.Name}-{menuItem.Command}-{menuItem.Name} has no corresponding command.",
                        this.GetType().FullName,
                        "CreateContextMenuItemViewModels");
                    continue;
                }

                contextMenuItemViewModels.Add(new ContextMenuItemViewModel
                {
                    Header = menuItem.Name,
                    ImageSource = GetImageSource(portalObject, menuItem.ImageSource),
                    CommandName = menuItem.Command,
                    Command = new AsyncDelegateCommand(
                        async () => await ExecuteCommand(command, portalObject, saveBeforeExecute)),
                    Context = portalObject,
                });
            }

            return contextMenuItemViewModels;
        }

        /// <summary>
        /// Gets the full path to the image, so that it can be used in the UI.
        /// </summary>
        /// <param name="portalObject">A <see cref="IPortalObject"/> to which this <see cref="ContextMenuItemViewModel"/> belongs.</param>
        /// <param name="fileName"> The Name to the image file.</param>
        /// <returns>The full path to image.</returns>
        private static string GetImageSource(IPortalObject portalObject, string fileName)
        {
            // A null file name means the item has no image. Otherwise the name is resolved against
            // the directory of the device file, so "C:\Devices\X\device.xml" with "icon.png" gives
            // "C:\Devices\X\icon.png". If there is no directory, the name is returned unchanged.
            if (fileName is null)
            {
                return null;
            }
            
            var directoryName = Path.GetDirectoryName(portalObject.Device.DeviceFilePath);
            if (directoryName is null)
            {
                directoryName = string.Empty;
            }

            return Path.Combine(directoryName, fileName);
        }

        /// <summary>
        /// Executes the <paramref name="command"/> on <paramref name="portalObject"/>.
        /// </summary>
        /// <param name="command"> The command to execute.</param>
        /// <param name="portalObject">A <see cref="IPortalObject"/> to execute the <paramref name="command"/> on.</param>
        /// <param name="saveBeforeExecute">True if the project should be saved before the command is executed; otherwise false.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task ExecuteCommand(TelriRa.AutomationPortal.Api.Script.ICommand command, IPortalObject portalObject, bool saveBeforeExecute)
        {
            try
            {
                // An unnamed project must be saved before a command runs with saveBeforeExecute.
                // Declining the confirmation skips the command without any message. Named projects
                // run at once.
                if (saveBeforeExecute && this.projectPropertiesService.HasProjectName is false)
                {
                    if (await this.projectOperationsService.ConfirmSaveNewProjectAsync() is false)
                    {
                        return;
                    }
                }

                command.Execute(portalObject);
            }
            catch (System.Reflection.TargetInvocationException targetInvocationException)
            {
                this.messageService.AddMessage(targetInvocationException.InnerException?.Message, LogLevel.Error);
                this.loggerFacade.Error(targetInvocationException.Message, targetInvocationException, this.GetType().FullName, "ExecuteCommand");
            }
            catch (Exception exception)
            {
                this.messageService.AddMessage(exception.Message, LogLevel.Error);
                this.loggerFacade.Error(exception.Message, exception, this.GetType().FullName, "ExecuteCommand");
            }
        }
    }
}

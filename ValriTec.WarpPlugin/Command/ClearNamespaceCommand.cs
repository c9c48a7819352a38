/*
 * Clears the namespace of a portal object after the user confirms a warning, and reports any
 * failure as an error notification on that object. After a confirmed warning, the project is
 * saved, a restore point named after the object is created, the namespace is cleared and the
 * project is saved again. A step runs only if the one before it completed, because each is awaited
 * in turn and a throw jumps straight to the handlers. Enabling, the change listener and the
 * dispatch into ExecuteCommand come from NamespaceListenerCommandBase.
 */
using System;
using System.Threading.Tasks;
using TelriRa.ValriTec.WarpPlugin.Exceptions;
using TelriRa.ValriTec.WarpPlugin.Services;
using TelriRa.ValriTec.WarpPlugin.Texts;
using TelriRa.ValriTec.WarpPlugin.Utilities;
using TelriRa.AutomationPortal.Api.Archive;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Issues;
using TelriRa.AutomationPortal.Api.Notifications;
using TelriRa.AutomationPortal.Api.Project;

namespace TelriRa.ValriTec.WarpPlugin.Command
{
    public sealed class ClearNamespaceCommand : NamespaceListenerCommandBase
    {
        public const string CommandName = nameof(ClearNamespaceCommand);

        /// <summary>
        /// Each service is held as a Lazy, so it is resolved on its first Value access and not when
        /// the command is built; the namespace service is also passed to the base class for
        /// CanExecute.
        /// </summary>
        private readonly Lazy<INamespaceService> _namespaceService;
        private readonly Lazy<INotificationsService> _notificationsService;
        private readonly Lazy<IPortalMessageBoxService> _messageBoxService;
        private readonly Lazy<IRestorePointService> _restorePointService;
        private readonly Lazy<IProjectOperationsService> _projectOperationsService;

        public ClearNamespaceCommand(
            Lazy<INamespaceService> namespaceService,
            Lazy<INotificationsService> notificationsService,
            Lazy<IPortalMessageBoxService> messageBoxService,
            Lazy<IRestorePointService> restorePointService,
            Lazy<IProjectOperationsService> projectOperationsService)
            : base(namespaceService)
        {
            Assert.IsNotNull(new object[] {
                namespaceService,
                notificationsService,
                messageBoxService,
                restorePointService,
                projectOperationsService
            });

            _namespaceService = namespaceService;
            _notificationsService = notificationsService;
            _messageBoxService = messageBoxService;
            _restorePointService = restorePointService;
            _projectOperationsService = projectOperationsService;
        }

        /// <summary>
        /// The troubleshooting help text is appended to every error message, whichever handler
        /// produced it, and is shown under the clear-namespace error header.
        /// </summary>
        private void ShowErrorNotification(IPortalObject ixPortalObject, string message)
        {
            message += Environment.NewLine + PluginTexts.TroubleshootingHelp;
            _notificationsService.Value.Notify(ixPortalObject, PluginTexts.ClearNamespaceErrorHeader, message, IssueType.Error);
        }

        protected override async Task ExecuteCommand(IPortalObject ixPortalObject)
        {
            try
            {
                // A locked object gets its own header and confirmation text; in both cases nothing
                // happens unless ShowWarning returns true.
                if (ixPortalObject.IsLocked ?
                    _messageBoxService.Value.ShowWarning(PluginTexts.LockedDeviceWarningHeader, string.Format(PluginTexts.ClearNamespaceFromLockedDeviceConfirmMessage, ixPortalObject.Name)) :
                    _messageBoxService.Value.ShowWarning(PluginTexts.ClearNamespaceContextMenuItemHeader, string.Format(PluginTexts.ClearNamespaceConfirmMessage, ixPortalObject.Name)))
                {
                    await _projectOperationsService.Value.SaveProjectAsync();
                    // The restore point is created before the namespace is cleared, so it exists
                    // ahead of the clear.
                    await _restorePointService.Value.CreateRestorePointAsync(string.Format(PluginTexts.ClearNamespaceRestorePointMessage, ixPortalObject.Name ?? string.Empty));
                    await _namespaceService.Value.ClearNamespace(ixPortalObject);
                    // Saving again persists the cleared namespace; if ClearNamespace throws, this
                    // save is skipped.
                    await _projectOperationsService.Value.SaveProjectAsync();
                }
            }
            catch (ValriTecException exception)
            {
                ShowErrorNotification(ixPortalObject, exception.Message);
            }
            catch (Exception exception)
            {
                var message = string.Format(PluginTexts.ErrorPrefixText, exception.Message);
                ShowErrorNotification(ixPortalObject, message);
            }
        }
    }
}

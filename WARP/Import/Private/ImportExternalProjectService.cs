/*
 * Imports an external project file into a portal object, using the importer whose supported type
 * exactly matches the type of the object's device. ImportCopy first asks the user to save an
 * unnamed project, then hands the import task to the progress service. The task shows an open-file
 * dialog filtered for that importer. On confirmation it imports the file, runs the import
 * mutation, reports success, locks the object and posts an information notification.
 * CanImportProject reports whether a matching importer exists and has not generated all projects.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Import;
using TelriRa.AutomationPortal.Api.Issues;
using TelriRa.AutomationPortal.Api.Notifications;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Progress;
using Cinch;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TelriRa.Common.Messages;
using TelriRa.AutomationPortal.Data;
using TelriRa.Localization;

namespace TelriRa.AutomationPortal.Import.Private;

[Export(typeof(IImportExternalProjectService))]
internal class ImportExternalProjectService : IImportExternalProjectService
{
    #region Fields

    private readonly IEnumerable<IExternalProjectImporter> _Importers;
    private readonly IProjectOperationsService _ProjectService;
    private readonly IProjectPropertiesService _ProjectPropertyService;
    private readonly IProgressService _ProgressService;
    private readonly IOpenFileService _OpenFileService;
    private readonly Common.Messages.IMessageService _MessagesService;
    private readonly IPortalObjectMutatorService _PortalObjectMutatorService;
    private readonly INotificationsService _NotificationsService;

    #endregion Fields

    #region Public-Constructors

    [ImportingConstructor]
    public ImportExternalProjectService(
        [ImportMany] IEnumerable<IExternalProjectImporter> importers,
        IProjectOperationsService projectWarpService,
        IProjectPropertiesService projectPropertyService,
        IProgressService progressService,
        IOpenFileService openFileService,
        Common.Messages.IMessageService messageService,
        IPortalObjectMutatorService portalObjectMutatorService,
        INotificationsService notificationsService)
    {
        _Importers = importers;
        _ProjectService = projectWarpService;
        _ProjectPropertyService = projectPropertyService;
        _ProgressService = progressService;
        _OpenFileService = openFileService;
        _MessagesService = messageService;
        _PortalObjectMutatorService = portalObjectMutatorService;
        _NotificationsService = notificationsService;
    }

    #endregion Public-Constructors

    #region Public-Methods

    public async void ImportCopy(IPortalObject portalObject)
    {
        // If the project has no name yet, the user must confirm saving it; declining cancels the
        // import before any dialog opens.
        if (!_ProjectPropertyService.HasProjectName && !await _ProjectService.ConfirmSaveNewProjectAsync())
        {
            return;
        }

        // Calling ImportCopyAsync here starts the import task, which is passed to the progress
        // service together with the texts.
        _ProgressService.ShowProgress(new ProgressInformation(ApplicationTexts.ImportExternalProject, ApplicationTexts.ImportExternalProjectDescription, ApplicationTexts.ImportExternalProjectErrorMessage, ImportCopyAsync(portalObject), true));
    }

    public IEnumerable<string> GetAllOpenFileDialogFilters(IPortalObject portalObject)
    {
        // Yields one filter per importer; the portal object does not narrow the list.
        return _Importers.Select(importer => importer.OpenFileDialogFilter);
    }

    public bool CanImportProject(IPortalObject portalObject)
    {
        var importer = GetType(portalObject.Device.GetType());
        return importer is not null && !importer.AllProjectsGenerated(portalObject);
    }

    private async Task ImportCopyAsync(IPortalObject portalObject)
    {
        var importer = GetType(portalObject.Device.GetType());
        _OpenFileService.Filter = importer.OpenFileDialogFilter;
        bool? result = _OpenFileService.ShowDialog(System.Windows.Application.Current.MainWindow);
        // The dialog returns a nullable result; only an explicit true continues, so cancelling or
        // closing it imports nothing.
        if (result.HasValue && result.Value)
        {
            await importer.ImportAsync(portalObject, _OpenFileService.FileName);
            // Mutation runs only after ImportAsync has finished with the chosen file.
            await _PortalObjectMutatorService.MutateOnImportAsync(portalObject);
            _MessagesService.AddMessage(string.Format(ApplicationTexts.ImportExternalProjectCompleteMessageFormat, Path.GetFileName(_OpenFileService.FileName), portalObject.Name), LogLevel.Success);
            // The object is locked only once import and mutation have both completed.
            portalObject.IsLocked = true;
            string message = string.Format(ApplicationTexts.ImportExternalProjectSettingsLockedMessage, portalObject.Name);
            _NotificationsService.Notify(portalObject, ApplicationTexts.ImportExternalProject, message, IssueType.Information);
        }
    }

    private IExternalProjectImporter GetType(Type name)
    {
        // Matches by exact type equality, so a subclass of a supported device type finds no
        // importer; SingleOrDefault throws if two importers claim the same type.
        return _Importers.SingleOrDefault(importer => importer.SupportedType == name);
    }

    #endregion Public-Methods
}

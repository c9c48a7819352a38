/*
 * Presents the restore points held by the restore point service and exposes commands to create a
 * point, restore to one, delete one or delete all. Each restore or delete first asks for
 * confirmation through a message box service that can return a remembered choice, keyed by the
 * constants below, and proceeds only on an explicit yes. Creating a point may first require saving
 * an unnamed project, and then opens the name dialog with the same service. Restoring hands the
 * restore task to the progress service, and the total-size text is re-announced whenever the
 * collection changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using MEFedMVVM.ViewModelLocator;
using TelriRa.AutomationPortal.Api.Archive;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Progress;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.Localization;
using Cinch;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.AutomationPortal.Archive.Private.ViewModels
{
    [ExportViewModel(ExportName)]
    class RestorePointsViewModel : ViewModelBase
    {
        #region Exports

        /// <summary>
        /// The export name for the view model.
        /// </summary> 
        public const string ExportName = "RestorePointsViewModel";

        #endregion

        #region Private

        /// <summary>
        /// Keys under which the message box service stores a remembered answer, one per
        /// confirmation dialog.
        /// </summary>
        private const string ConfirmRestoreDialogChoice = "ConfirmRestoreDialogChoice";
        private const string ConfirmDeleteRestorePointDialogChoice = "ConfirmDeleteRestorePointDialogChoice";
        private const string ConfirmDeleteAllRestorePointDialogChoice = "ConfirmDeleteAllRestorePointDialogChoice";

        private readonly IRestorePointService _restorePointService;
        private readonly IProgressService _progressService;
        private readonly IRememberChoiceMessageBoxService _messageBoxService;
        private readonly IProjectPropertiesService _projectPropertiesService;
        private readonly IProjectOperationsService _projectOperationsService;
        private readonly IUIVisualizerService _windowService;

        /// <summary>
        /// None of these commands is built with a can-execute check, so each stays enabled at all
        /// times.
        /// </summary>
        private readonly DelegateCommand<RestorePoint> _restoreToRestorePointCommand;
        private readonly DelegateCommand<RestorePoint> _deleteRestorePointCommand;
        private readonly DelegateCommand _deleteAllRestorePointsCommand;
        private readonly DelegateCommand _createRestorePointCommand;



        #endregion

        #region Constructors

        [ImportingConstructor]
        public RestorePointsViewModel(IRestorePointService restorePointService, IProgressService progressService, IRememberChoiceMessageBoxService messageBoxService, IProjectPropertiesService projectPropertiesService, IProjectOperationsService projectOperationsService, IUIVisualizerService windowService)
        {
            // The service must be assigned before the next line, because RestorePoints reads it to
            // reach the collection being subscribed to.
            _restorePointService = restorePointService;
            // Any add, remove or reset in the shared collection makes bound views re-read the
            // total size text.
            RestorePoints.CollectionChanged += (_, __) => NotifyPropertyChanged(nameof(RestorePointsTotalSizeText));

            _deleteAllRestorePointsCommand = new DelegateCommand(DeleteAllRestorePoints);
            _restoreToRestorePointCommand = new DelegateCommand<RestorePoint>(RestoreToRestorePoint);
            _projectOperationsService = projectOperationsService;
            _projectPropertiesService = projectPropertiesService;
            _windowService = windowService;

            _progressService = progressService;
            _messageBoxService = messageBoxService;
            _deleteRestorePointCommand = new DelegateCommand<RestorePoint>(DeleteRestorePoint);
            _createRestorePointCommand = new DelegateCommand(CreateRestorePointAsync);
        }

        #endregion

        #region Public Properties


        /// <summary>
        /// Sums ArchiveSize over all points and divides by 1024 squared, rounded to three decimals;
        /// for example two points of 786432 bytes give 1572864 / 1048576 = 1.5 MB. An empty
        /// collection gives 0 MB.
        /// </summary>
        public string RestorePointsTotalSizeText => $"Restore point(s) total size: {Math.Round(RestorePoints.Sum(x => x.ArchiveSize) / Math.Pow(1024, 2), 3)} MB";

        /// <summary>
        /// Gets the restore points.
        /// </summary>
        /// <returns><see cref="RestorePoint">RestorePoint</see></returns>
        public ObservableCollection<RestorePoint> RestorePoints => _restorePointService.RestorePoints;

        public ICommand RestoreToRestorePointCommand => _restoreToRestorePointCommand;

        public ICommand DeleteRestorePointCommand => _deleteRestorePointCommand;

        public ICommand DeleteAllRestorePointsCommand => _deleteAllRestorePointsCommand;

        public ICommand CreateRestorePointCommand => _createRestorePointCommand;

        #endregion

        #region Private Methods

        private async void CreateRestorePointAsync()
        {
            // An unnamed project must be saved first; if the save prompt is declined, no dialog is
            // shown.
            if (!_projectPropertiesService.HasProjectName)
            {
                if (!await _projectOperationsService.ConfirmSaveNewProjectAsync())
                    return;
            }
            // The dialog's view model gets the same service instance this view model lists its
            // points from.
            _windowService.ShowDialog(ApplicationTexts.CreateRestorePointDialogTitle, new CreateRestorePointViewModel(_restorePointService));
        }

        private void DeleteRestorePoint(RestorePoint restorePoint)
        {
            var confirmDeleteRestorePoint = _messageBoxService.ShowYesNoOrGetStoredChoice(ConfirmDeleteRestorePointDialogChoice, ApplicationTexts.DeleteRestorePointDialogCaption, ApplicationTexts.DeleteRestorePointDialogMessage);

            // The result is compared with true, so both a no answer and a null result cancel the
            // deletion.
            if (confirmDeleteRestorePoint != true)
                return;
            _restorePointService.Delete(restorePoint);

        }

        private void DeleteAllRestorePoints()
        {
            var confirmDeleteAllRestorePoint =
                _messageBoxService.ShowYesNoOrGetStoredChoice(ConfirmDeleteAllRestorePointDialogChoice,
                    ApplicationTexts.DeleteAllRestorePointDialogCaption,
                    ApplicationTexts.DeleteAllRestorePointDialogMessage);

            // As with single deletion, anything other than true leaves every restore point in
            // place.
            if (confirmDeleteAllRestorePoint != true)
                return;
            _restorePointService.DeleteAllRestorePoints();
        }


        private void RestoreToRestorePoint(RestorePoint restorePoint)
        {
            var confirmRestoreResult =
                _messageBoxService.ShowYesNoOrGetStoredChoice(ConfirmRestoreDialogChoice,
                    ApplicationTexts.RestoreToRestorePointDialogCaption,
                    ApplicationTexts.RestoreToRestorePointDialogMessage);

            // A declined or null answer returns before RestoreAsync is called, so nothing is
            // restored.
            if (confirmRestoreResult != true)
                return;

            // RestoreAsync is called while the progress information is built, so the restore is
            // started here and the progress service receives the returned task with the title,
            // message and error texts.
            _progressService.ShowProgress(new ProgressInformation(
                ApplicationTexts.RestoreTitle,
                ApplicationTexts.RestoreToRestorePointMessage,
                ApplicationTexts.RestoreToRestorePointError,
                _restorePointService.RestoreAsync(restorePoint),
                true));
        }

        #endregion
    }
}

/*
 * Backs a dialog that collects a name for a new restore point and creates it through the restore
 * point service. One check drives both the setter's exception and whether the commit command is
 * enabled: the name may not contain the platform's invalid file-name characters or a period.
 * Committing awaits the service and then asks the view to close with a true result.
 */
using System;
using System.Linq;
using System.Windows.Input;
using MEFedMVVM.ViewModelLocator;
using TelriRa.AutomationPortal.Api.Archive;
using TelriRa.Common.Mvvm;
using System.IO;
using Microsoft.Practices.Prism.Commands;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.Localization;

namespace TelriRa.AutomationPortal.Archive.Private.ViewModels
{
    [ExportViewModel(ExportName)]
    internal class CreateRestorePointViewModel : ViewModelBase
    {
        #region Exports

        /// <summary>
        /// The export name for the view model.
        /// </summary> 
        public const string ExportName = "CreateRestorePointViewModel";

        #endregion

        #region Private

        /// <summary>
        /// Built once in the constructor; any character in this set makes a name invalid.
        /// </summary>
        private readonly char[] _invalidFileNameChars;
        private readonly IRestorePointService _restorePointService;
        /// <summary>
        /// Starts as a period, which is in the invalid set, so the commit command is disabled until
        /// a valid name is entered.
        /// </summary>
        private string _restorePointName = ".";
        private ICommand _commitCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs the ViewModel
        /// </summary>
        public CreateRestorePointViewModel(IRestorePointService restorePointService)
            : base()
        {
            _restorePointService = restorePointService;
            // The period is added to the platform's list, so a name such as "daily.1" is rejected
            // while "daily" passes.
            var invalidFileNameChars = Path.GetInvalidFileNameChars().ToList();
            invalidFileNameChars.Add('.');
            _invalidFileNameChars = invalidFileNameChars.ToArray();
            CommitCommand = new DelegateCommand(CommitAsync, CanCommit);
        }

        #endregion

        #region Public Properties


        /// <summary>
        /// Gets the command to commit the name of the restore point
        /// </summary>
        /// <value>The command to commit the name of the restore point.</value>
        public ICommand CommitCommand
        {
            get { return _commitCommand; }
            private set { _commitCommand = value; }
        }

        public bool IsValidName()
        {
            // Intersect treats the name as a sequence of characters, so a single shared character
            // fails the check.
            bool hasInvalidFileNameChars = _restorePointName.Intersect(_invalidFileNameChars).Any();

            return !hasInvalidFileNameChars;
        }

        public string RestorePointName
        {
            get
            {
                return _restorePointName;
            }
            set
            {
                // The value is stored before validation, so an invalid name stays in place and the
                // command state is refreshed as disabled before the exception is thrown.
                _restorePointName = value;
                ((DelegateCommand)CommitCommand).RaiseCanExecuteChanged();
                if (!IsValidName())
                    throw new ArgumentException(ApplicationTexts.CreateRestorePointDialogNameCanNotContain);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Determines whether this instance can commit.
        /// </summary>
        /// <returns><c>true</c> if this instance can commit; otherwise, <c>false</c>.</returns>
        private bool CanCommit()
        {
            return IsValidName();
        }

        /// <summary>
        /// Runs as the commit command; the close request is raised only after the service's
        /// creation task has completed.
        /// </summary>
        private async void CommitAsync()
        {
            await _restorePointService.CreateRestorePointAsync(_restorePointName);
            RaiseCloseRequest(true);
        }

        #endregion
    }
}

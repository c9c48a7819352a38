/*
 * Dialog view model that holds the confirmation entries for the objects about to be deleted and
 * exposes them as a read-only property.
 */
using System.Collections.Generic;
using TelriRa.Common.Mvvm;

namespace TelriRa.AutomationPortal.Workspace.Delete.Private.ViewModels
{
    class DeleteConfirmationDialogViewModel : DialogViewModelBase
    {
        private readonly IEnumerable<IDeleteConfirmationInformation> deleteConfirmationInformations;

        public DeleteConfirmationDialogViewModel(IEnumerable<IDeleteConfirmationInformation> deleteConfirmationInformations)
        {
            this.deleteConfirmationInformations = deleteConfirmationInformations;
        }

        /// <summary>
        /// Returns the sequence passed to the constructor as stored, without copying or enumerating
        /// it.
        /// </summary>
        public IEnumerable<IDeleteConfirmationInformation> DeleteConfirmationInformations => this.deleteConfirmationInformations;
    }
}

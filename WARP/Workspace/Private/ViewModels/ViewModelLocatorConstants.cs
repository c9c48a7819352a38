/*
 * Declares a factory that turns a model item into a designer item view model, plus string keys
 * naming view models.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Workspace.ViewModels;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    internal interface IWorkSpaceDesignerItemViewModelProvider
    {
        /// <summary>
        /// Takes the base model type, so one provider accepts any item derived from it.
        /// </summary>
        IWorkSpaceDesignerItemViewModel Provide(ModelBase item);
    }
    /// <summary>
    /// Each string value equals its constant's own name.
    /// </summary>
    internal static class ViewModelLocatorConstants
    {
        public const string WorkSpaceDesignerViewModel = "WorkSpaceDesignerViewModel";
        public const string DeleteConfirmationDialogViewModel = "DeleteConfirmationDialogViewModel";
        public const string RememberChoiceDialogViewModel = "RememberChoiceDialogViewModel";
        public const string SaveProjectAtBuildViewModel = "SaveProjectAtBuildViewModel";
        public const string ImportVariableConflictDialogViewModel = "ImportVariableConflictDialogViewModel";
    }
}

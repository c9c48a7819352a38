/*
 * Shows a confirmation dialog unless the user earlier chose to remember a positive answer, which
 * is kept as a user setting under a property name the caller supplies. The three public methods
 * differ only in their button texts and, for the cancel variant, in mapping a still-set Cancel
 * flag to null. All three share the stored-value check and pass the dialog to
 * AskUserAndSaveResult, which moves to the UI thread, shows the dialog and saves the choice.
 */
using System.ComponentModel.Composition;
using System.Windows;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.Localization;
using TelriRa.AutomationPortal.Workspace.Private.ViewModels.Dialogs;
using Cinch;

namespace TelriRa.AutomationPortal.Workspace.Private.Services
{
    [Export(typeof(IRememberChoiceMessageBoxService))]
    internal class RememberChoiceMessageBoxService : IRememberChoiceMessageBoxService
    {
        private readonly IUIVisualizerService m_Visualizer;
        private readonly IUserSettings m_UserSettings;

        [ImportingConstructor]
        public RememberChoiceMessageBoxService(IUIVisualizerService visualizer, IUserSettings userSettings)
        {
            m_Visualizer = visualizer;
            m_UserSettings = userSettings;
        }

        public bool? ShowMessageBoxOrGetStoredChoice(string userSettingPropertyName, string caption, string message)
        {
            string storedResult = m_UserSettings.GetProperty(userSettingPropertyName);

            // Any non-empty stored value is parsed and returned without showing the dialog.
            // Because this class only ever saves true, a choice remembered here returns true.
            if (!string.IsNullOrEmpty(storedResult))
            {
                return bool.Parse(storedResult);
            }

            var vm = new RememberChoiceDialogViewModel
                {
                    Caption = caption,
                    Message = message,
                    OkText = ApplicationTexts.Ok,
                    NoText = ApplicationTexts.No
                };

            return AskUserAndSaveResult(userSettingPropertyName, vm);
        }

        public bool? ShowYesNoOrGetStoredChoice(string userSettingPropertyName, string caption, string message)
        {
            string storedResult = m_UserSettings.GetProperty(userSettingPropertyName);

            if (!string.IsNullOrEmpty(storedResult))
            {
                return bool.Parse(storedResult);
            }

            var vm = new RememberChoiceDialogViewModel
            {
                Caption = caption,
                Message = message,
                OkText = ApplicationTexts.Yes,
                NoText = ApplicationTexts.No
            };

            return AskUserAndSaveResult(userSettingPropertyName, vm);
        }

        public bool? ShowYesNoCancelOrGetStoredChoice(string userSettingPropertyName, string caption, string message)
        {
            string storedResult = m_UserSettings.GetProperty(userSettingPropertyName);

            if (!string.IsNullOrEmpty(storedResult))
            {
                return bool.Parse(storedResult);
            }

            var vm = new RememberChoiceDialogViewModel
            {
                Caption = caption,
                Message = message,
                OkText = ApplicationTexts.Yes,
                NoText = ApplicationTexts.No,
                CancelText = ApplicationTexts.Cancel,
                Cancel= true
            };

            var result = AskUserAndSaveResult(userSettingPropertyName, vm);
            // Returns null whenever vm.Cancel is still true after the dialog, whatever ShowDialog
            // returned. A stored choice returns earlier and bypasses this step.
            return  vm.Cancel ? null : result;
        }

        private bool? AskUserAndSaveResult(string userSettingPropertyName, RememberChoiceDialogViewModel vm)
        {
            // When called off the UI thread, the method calls itself synchronously on the
            // application dispatcher and returns that result.
            if (!Application.Current.CheckAccess())
                return Application.Current.Dispatcher.Invoke(() => AskUserAndSaveResult(userSettingPropertyName, vm));

            // The view model's type name is the key the visualizer uses to find the dialog.
            bool? verifyOverwrite = m_Visualizer.ShowDialog(nameof(RememberChoiceDialogViewModel), vm);

            // A result is saved only when it is true and RememberChoice is ticked, stored as the
            // string form of true so that bool.Parse can read it later. A false or null result, or
            // an unticked box, leaves the setting unchanged, so the dialog appears again next
            // time.
            if (vm.RememberChoice && verifyOverwrite != null && verifyOverwrite == true)
                m_UserSettings.SetProperty(userSettingPropertyName, true.ToString());

            return verifyOverwrite;
        }
    }
}

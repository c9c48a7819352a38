/*
 * Opens a modal window with one settings page per solution part and writes the edits back to the
 * parts only when the user confirms. Parts without a SettingsUI are skipped. When isCreate is
 * true, parts whose settings UI is not marked ShowOnCreate are skipped as well. If no page is
 * left, Show returns true without opening any window.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.AutomationSolution.Private.ViewModels;
using TelriRa.AutomationPortal.AutomationSolution.Private.Views;

namespace TelriRa.AutomationPortal.AutomationSolution.Private
{
    [Export(typeof(ICustomUIService))]
    class CustomUIService : ICustomUIService
    {
        public bool Show(string title, IEnumerable<ISolutionPart> solutionParts, bool isCreate)
        {
            var window = new CustomUiWindow();
            window.Title = title;
            window.Owner = System.Windows.Application.Current.MainWindow;
            // The cast assumes the window's DataContext is a CustomUIWindowViewModel and throws
            // otherwise.
            var viewModel = (CustomUIWindowViewModel)window.DataContext;
            foreach (var item in solutionParts)
            {
                if (item.SettingsUI == null)
                {
                    continue;
                }
                if(isCreate && !item.SettingsUI.ShowOnCreate)
                {
                    continue;
                }
                var view = new CustomUIViewModel();
                view.SetSolutionPart(item);
                viewModel.CustomUIViews.Add(view);
            }
            if (!viewModel.CustomUIViews.Any())
            {
                return true;
            }
            // Cancelling or closing the window returns false and leaves every part's properties
            // unchanged.
            if (window.ShowDialog().Value == false)
            {
                return false;
            }
            viewModel.Commit();
            return true;
        }


        public bool CanShow(IEnumerable<ISolutionPart> solutionParts)
        {
            // ShowOnCreate is not checked here, so this can return true even when Show with
            // isCreate has no page to display.
            return solutionParts.Any(c => c.SettingsUI != null);
        }
    }
}

/*
 * Opens the telemetry selection window as a modal dialog and returns what the user picked. The
 * exported wrapper forwards straight to the static service, so callers resolved through
 * composition and direct callers run the same code. The service builds the view and its view
 * model, wires the close and save commands to close the window, and awaits the dialog. Afterwards
 * it reads the items and the namespace back from the view model's nested user control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using IoT.TelemetrySelector.DTOs;
using IoT.TelemetrySelector.Utilities;
using IoT.TelemetrySelector.ViewModels;
using IoT.TelemetrySelector.Views;

namespace IoT.TelemetrySelector.Entrypoints {
    public class TelemetrySelectorResult
    {
        public IEnumerable<TelemetryItemViewModel> SelectedTelemetryItems { get; set; }
        public TelemetryNamespace TelemetryNamespace { get; set; }
        public bool DialogResult { get; set; }
    }

    [Export(typeof(ITelemetrySelectorServiceWrapper))]
    public class TelemetrySelectorServiceWrapper : ITelemetrySelectorServiceWrapper {
        public async Task<TelemetrySelectorResult> GetSelectedTelemetryItems(IEnumerable<TelemetryItemViewModel> tagViewModels, IEnumerable<TelemetryNamespace> existingNamespaces, TelemetryNamespace currentNamespace)
        {
            return await TelemetrySelectorService.GetSelectedTelemetryItems(tagViewModels, existingNamespaces, currentNamespace);
        }
    }

    public static class TelemetrySelectorService {
        public static async Task<TelemetrySelectorResult> GetSelectedTelemetryItems(IEnumerable<TelemetryItemViewModel> tagViewModels, IEnumerable<TelemetryNamespace> existingNamespaces, TelemetryNamespace currentNamespace)
        {
            var view = new TelemetrySelectorWindowView();

            var viewmodel = new TelemetrySelectorWindowViewModel(tagViewModels, existingNamespaces, currentNamespace);
            // Closing without setting DialogResult makes ShowDialog return false, so this path
            // reports a cancelled selection.
            viewmodel.CloseCommand = new RelayCommand(x => view.Close());
            viewmodel.SaveTagsCommand = new RelayCommand(x =>
            {
                // Setting DialogResult to true before closing is the only way the returned result
                // gets DialogResult true.
                view.DialogResult = true;
                view.Close();
            });

            view.DataContext = viewmodel;

            var res = await view.ShowModalDialogAsync();

            // `res == true` turns both null and false into false. Items and namespace are filled
            // in either way, so callers must check DialogResult before using them.
            var userSelection = new TelemetrySelectorResult { SelectedTelemetryItems = viewmodel.TelemetrySelectorUserControl.TelemetryItems, TelemetryNamespace = viewmodel.TelemetrySelectorUserControl.TelemetryNamespace, DialogResult = res == true };
            return userSelection;
        }
    }
}

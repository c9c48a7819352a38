/*
 * Backs the telemetry selector window: the selector control's view model is built once from the
 * items and namespaces passed in, while the close and save commands are assigned after
 * construction and announce themselves through PropertyChanged so that bindings to them pick up
 * the new command.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using IoT.TelemetrySelector.DTOs;

namespace IoT.TelemetrySelector.ViewModels
{
    /// <summary>
    /// The view model of the telemetry selector window: the selector control and the window's two commands.
    /// </summary>
    public sealed class TelemetrySelectorWindowViewModel : INotifyPropertyChanged
    {
        private ICommand m_CloseCommand;
        private ICommand m_SaveTagsCommand;

        public TelemetrySelectorWindowViewModel(IEnumerable<TelemetryItemViewModel> telemetryItems, IEnumerable<TelemetryNamespace> existingNamespaces, TelemetryNamespace currentNamespace)
        {
            TelemetrySelectorUserControl = new TelemetrySelectorUserControlViewModel(telemetryItems, existingNamespaces, currentNamespace);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TelemetrySelectorUserControlViewModel TelemetrySelectorUserControl { get; }

        public ICommand CloseCommand
        {
            get => m_CloseCommand;
            set
            {
                m_CloseCommand = value;
                // Raised on every assignment, even of the same command, so a binding made before
                // the command was set still updates.
                PropertyChanged?.Invoke(this, PropertyChangeArgs.CloseCommand);
            }
        }

        public ICommand SaveTagsCommand
        {
            get => m_SaveTagsCommand;
            set
            {
                m_SaveTagsCommand = value;
                PropertyChanged?.Invoke(this, PropertyChangeArgs.SaveTagsCommand);
            }
        }
    }
}

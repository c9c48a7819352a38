using System.Collections.Generic;
using System.Threading.Tasks;
using IoT.TelemetrySelector.DTOs;
using IoT.TelemetrySelector.ViewModels;

namespace IoT.TelemetrySelector.Entrypoints
{
    /// <summary>
    /// The telemetry selector dialog as a MEF part, for the ValriTec plug-in's Add Tags command.
    /// </summary>
    public interface ITelemetrySelectorServiceWrapper
    {
        /// <summary>
        /// Returns the user's choice of tags and namespace asynchronously. currentNamespace is the
        /// namespace being edited, or null when a new one is wanted.
        /// </summary>
        Task<TelemetrySelectorResult> GetSelectedTelemetryItems(IEnumerable<TelemetryItemViewModel> tagViewModels, IEnumerable<TelemetryNamespace> existingNamespaces, TelemetryNamespace currentNamespace);
    }
}

/*
 * Declares document lookup: a device sets the document context, and UpdateAsync produces a list of
 * documents. Contexts are exposed as document requests carrying a device name, and the service
 * notifies property changes.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.DocumentExplorer
{
    public interface IDocumentRequest
    {
        string DeviceName { get; set; }
    }

    public interface IDocumentService : INotifyPropertyChanged
    {
        IEnumerable<IDocumentRequest> DocumentContexts { get; set; }

        void SetDocumentContext(IDevice device);

        Task<List<Document>> UpdateAsync();
    }

}

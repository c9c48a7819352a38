/*
 * Declares copy and paste: CopyAsync takes the model objects to copy, while PasteAsync takes no
 * arguments.
 */
using TelriRa.AutomationPortal.Api.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.CopyPaste
{

    public interface ICopyPasteService
    {
        Task CopyAsync(IEnumerable<ModelBase> modelBases);

        Task PasteAsync();
    }
}

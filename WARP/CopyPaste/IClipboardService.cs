/*
 * Declares asynchronous clipboard access: storing model objects with extra portal objects, and
 * reading the content as ClipboardItemsData.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.CopyPaste.Private;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.CopyPaste
{
    public interface IClipboardService
    {
        Task SetDataAsync(ModelBase[] data, IPortalObject[] additionalPortalObjects);

        Task<ClipboardItemsData> GetDataAsync();
    }
}

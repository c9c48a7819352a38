/*
 * Declares a parameterless asynchronous factory that yields one portal object per call.
 */
using TelriRa.AutomationPortal.Api.Data;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Data
{
    public interface IPortalObjectCreator
    {
        Task<IPortalObject> CreateAsync();
    }
}

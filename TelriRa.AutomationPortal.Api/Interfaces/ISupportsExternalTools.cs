/*
 * Lists the tool names it can start, starts a tool with an integer result, and opens a typed
 * communication channel for a given process id.
 */
using TelriRa.AutomationPortal.Api.CommunicationChannel;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Api.Interfaces
{
    public interface ISupportsExternalTools
    {
        string[] Names { get; }

        Task<int> Start(string toolName);

        ICommunicationChannel<TCommunicationApi> GetChannel<TCommunicationApi>(int processId);
    }
}

/*
 * Forwards project save and close requests to every communication channel imported through MEF, so
 * callers treat all the channels as one service. Each async operation awaits the channels one
 * after another in import order. A channel starts only after the previous one finishes, and an
 * exception from one channel stops the calls to the remaining channels.
 */
namespace TelriRa.AutomationPortal.ExternalToolProjects
{
    using TelriRa.AutomationPortal.Api.Plugin;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;

    [Export(typeof(IExternalToolProjectsService))]
    class ExternalToolProjectsService : IExternalToolProjectsService
    {
        private readonly IEnumerable<IApiCommunicationChannel> _channels;

        [ImportingConstructor]
        public ExternalToolProjectsService(
            [ImportMany] IEnumerable<IApiCommunicationChannel> channels)
        {
            this._channels = channels;
        }

        public bool IsSaveAllRequired()
        {
            foreach (var channel in this._channels)
            {
                // Returns at the first channel that reports unsaved work; with no channels
                // imported, the answer is false.
                if (channel.IsSaveRequiredInOpenProjects())
                {
                    return true;
                }
            }

            return false;
        }

        public async Task SaveAll()
        {
            foreach (var channel in this._channels)
            {
                await channel.SaveOpenProjectAsync();
            }
        }

        public async Task SaveAllAs(string oldProjectPath, string newProjectPath)
        {
            foreach (var channel in this._channels)
            {
                // Every channel receives the same old and new project paths.
                await channel.SaveOpenProjectAsAsync(oldProjectPath, newProjectPath);
            }
        }

        public async Task CloseAll()
        {
            foreach (var channel in this._channels)
            {
                await channel.CloseOpenProjectAsync();
            }
        }
    }
}

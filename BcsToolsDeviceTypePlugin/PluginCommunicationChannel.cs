using System.ServiceModel;
using System.ServiceModel.Description;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysPlugin.Contract;

namespace TelriRa.BcsToolsDeviceTypePlugin
{
    internal class PluginCommunicationChannel : ClientBase<IPortalApplicationService>, IPluginCommunicationChannel
    {
        /// <summary>
        /// Both path segments of the pipe address repeat the process id, so the host must listen on
        /// exactly this address for the channel to connect.
        /// </summary>
        public PluginCommunicationChannel(string processId)
            : base(new ServiceEndpoint(ContractDescription.GetContract(typeof(IPortalApplicationService)),
                                       new NetNamedPipeBinding(),
                                       new EndpointAddress(
                                           $"net.pipe://localhost/BcsToolsDeviceTypePlugin/{processId}/{processId}"))) { }

        public IPortalApplicationService Service => Channel;
    }
}

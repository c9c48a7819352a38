/*
 * Client for the plugin's application service contract over a local named pipe. The
 * InstanceContext passed in receives calls that come back from the service.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysPlugin.Contract;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
  internal class PluginCommunicationChannel : ClientBase<IPortalApplicationService>, IPluginCommunicationChannel
  {
    public PluginCommunicationChannel(string serviceGuid, InstanceContext context)
      : base(context, new ServiceEndpoint(ContractDescription.GetContract(typeof(IPortalApplicationService)),
        new NetNamedPipeBinding
        {
          MaxBufferPoolSize = int.MaxValue,
          MaxBufferSize = int.MaxValue,
          MaxReceivedMessageSize = int.MaxValue,
          SendTimeout = new TimeSpan(0, 10, 0),
          ReceiveTimeout = new TimeSpan(0, 10, 0)
        },
        new EndpointAddress($"net.pipe://localhost/{serviceGuid}/{serviceGuid}")))
    { }


    /// <summary>
    /// Exposes the channel built by ClientBase so callers can invoke the service operations.
    /// </summary>
    public IPortalApplicationService Service => Channel;
  }
}

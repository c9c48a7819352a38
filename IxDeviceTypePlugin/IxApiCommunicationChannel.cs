/*
 * Connects as a duplex WCF client to an IProjectService endpoint over a local named pipe and
 * exposes the typed proxy as Service. The callback InstanceContext handles calls the service makes
 * back, and ProcessId is only stored for callers.
 */
using System;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Services;
using System.ServiceModel;
using System.ServiceModel.Description;


namespace TelriRa.IxDeviceTypePlugin
{
  using Api;

  internal class IxApiCommunicationChannel : ClientBase<IProjectService>, IIxApiCommunicationChannel
  {
    #region From : CommunicationChannel<ProjectService, IProjectService>
    public IProjectService Service
    {
      get
      {
        // Channel is the proxy that ClientBase builds for the endpoint given in the constructor.
        return Channel;
      }
    }

    public int ProcessId { get; private set; }
    #endregion

    public IxApiCommunicationChannel(int processId, string processName, InstanceContext callback)
      : base(callback,
        new ServiceEndpoint(
          ContractDescription.GetContract(typeof(IProjectService)),
          new NetNamedPipeBinding
          {
            MaxBufferPoolSize = int.MaxValue,
            MaxBufferSize = int.MaxValue,
            MaxReceivedMessageSize = int.MaxValue,
            SendTimeout = new TimeSpan(0, 10, 0),
            ReceiveTimeout = new TimeSpan(0, 10, 0)
          },
          new System.ServiceModel.EndpointAddress(string.Concat("net.pipe://localhost/", processName, "_", processName))))
    {
      ProcessId = processId;
    }
  }
}

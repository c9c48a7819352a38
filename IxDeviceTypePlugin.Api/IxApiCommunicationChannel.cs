using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using TelriRa.AutomationPortal.Api.CommunicationChannel;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Services;

namespace TelriRa.IxDeviceTypePlugin.Api
{
    /// <inheritdoc/>
    /// <remarks>
    /// This needs to copy the contents of AutomationPortal.Api.Devices.CommunicationChannel.PluginCommunicationChannel
    /// to be able to inherit from IIxApiCommunicationChannel that is defined in IxDeviceTypePlugin.Api.ExternalTools.
    /// </remarks>
    internal class IxApiCommunicationChannel : ClientBase<IProjectService>, IIxApiCommunicationChannel
    {
        /// <summary>
        /// Gets the process id of the other process.
        /// </summary>
        public int ProcessId { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="IxApiCommunicationChannel"/> class.
        /// </summary>
        /// <param name="processId">The other processId.</param>
        /// <param name="key">A key used to create the communication pipe.</param>
        /// <param name="context">Some instance context...</param>
        public IxApiCommunicationChannel(int processId, string key, InstanceContext context)
            : base(context, new ServiceEndpoint(ContractDescription.GetContract(typeof(IProjectService)), new NetNamedPipeBinding
            {
                MaxBufferPoolSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                SendTimeout = new TimeSpan(0, 10, 0),
                ReceiveTimeout = new TimeSpan(0, 10, 0)
            }, new EndpointAddress(NamedPipesConstants.NamedPipe + key + "/" + key)))
        {
            // The pipe address uses the key alone, as both host and path (key "abc" gives
            // NamedPipe + "abc/abc"). processId plays no part in the connection and is only
            // stored.
            this.ProcessId = processId;
        }

        public IProjectService Service
        {
            // Channel is the IProjectService proxy that ClientBase builds for the endpoint above.
            // Each call on it is bound by the ten-minute send and receive timeouts.
            get { return this.Channel; }
        }
    }
}

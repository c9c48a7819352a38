/*
 * Wraps a service proxy together with the id of the process it talks to, and forwards Abort, Close
 * and Dispose to that proxy through casts to the WCF ICommunicationObject and IDisposable
 * interfaces.
 */
using System;
using System.ServiceModel;
using TelriRa.AutomationPortal.Api.CommunicationChannel;

namespace TelriRa.IxDeviceTypePlugin.Private
{
    internal sealed class GenericInterProcessCommunicationChannel<TCommunicationApi> : ICommunicationChannel<TCommunicationApi>
    {
        private readonly TCommunicationApi _service;

        private int _processId;

        public GenericInterProcessCommunicationChannel(int processId, TCommunicationApi service)
        {
            ProcessId = processId;
            _service = service;
        }
        public int ProcessId
        {
            get => _processId;
            private set => _processId = value;
        }

        public TCommunicationApi Service => _service;

        /// <summary>
        /// These casts throw InvalidCastException if the service instance does not implement the
        /// interface.
        /// </summary>
        public void Abort()
        {
            ((ICommunicationObject)_service).Abort();
        }

        public void Close()
        {
            ((ICommunicationObject)_service).Close();
        }

        public void Dispose()
        {
            ((IDisposable)_service).Dispose();
        }
    }
}

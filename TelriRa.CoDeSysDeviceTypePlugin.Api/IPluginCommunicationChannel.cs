/*
 * A disposable channel that exposes an IPortalApplicationService and can be stopped through Abort.
 */
using TelriRa.CoDeSysPlugin.Contract;
using System;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    public interface IPluginCommunicationChannel : IDisposable
    {
        IPortalApplicationService Service { get; }

        void Abort();
    }
}

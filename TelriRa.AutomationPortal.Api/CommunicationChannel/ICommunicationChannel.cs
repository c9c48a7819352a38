/*
 * A disposable channel to a service of type T in the process given by ProcessId, which can be
 * closed or aborted.
 */
using System;

namespace TelriRa.AutomationPortal.Api.CommunicationChannel
{
    public interface ICommunicationChannel<T> : IDisposable
    {
        int ProcessId { get; }

        T Service { get; }

        void Close();

        void Abort();
    }
}

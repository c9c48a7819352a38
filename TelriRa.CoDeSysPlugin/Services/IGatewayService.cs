/*
 * Contract for a gateway: its presence and Guid, connect and disconnect, and device scanning in
 * the Begin/End asynchronous pattern. BeginEnumDevices reports devices through a callback, and
 * EndEnumDevices takes the IAsyncResult to complete the scan.
 */
using System;
using System.ComponentModel.Composition;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;

namespace TelriRa.CoDeSysPlugin.Services
{
    public interface IGatewayService
    {
        bool IsGatewayPresent { get; }
        Guid GatewayGuid { get; }

        void EndEnumDevices(IAsyncResult asyncResult);
        void Disconnect();
        void Connect();
        void BeginEnumDevices(EnumDevicesCallback deviceCallback, AsyncCallback scanComplete, object state);
    }

}

/*
 * Extends the portal callback contract with network scan events and a flag telling whether an
 * external process is running. It also offers several ways to obtain an
 * IPluginCommunicationChannel: by path with reuse and save flags, as an open channel for a path,
 * from an IStartable with an optional pipe and retry limit, or as a parameterless open channel.
 */
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CoDeSysDeviceTypePlugin.Brand;
using TelriRa.CoDeSysPlugin.Contract;
using System;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
    public interface IPluginService : IPortalApplicationServiceCallback
    {
        event EventHandler<ScannedNetworkDeviceEventArgs> ScanNetworkDeviceDetected;
        event EventHandler<EventArgs> ScanNetworkCompleted;
        bool IsExternalProcessRunning { get; }

        TelriRa.CoDeSysDeviceTypePlugin.Api.IPluginCommunicationChannel GetPluginCommunicationChannelFromPath(string path, bool reuseCodesys, bool saveCodesys);
        TelriRa.CoDeSysDeviceTypePlugin.Api.IPluginCommunicationChannel GetOpenPluginCommunicationChannelFromPath(string path);
        /// <summary>
        /// The defaults differ between the two overloads: 15 retries without a pipe and 10 with
        /// one, with silent false in both.
        /// </summary>
        TelriRa.CoDeSysDeviceTypePlugin.Api.IPluginCommunicationChannel GetPluginCommunicationChannel(AutomationPortal.Api.AutoStart.IStartable startable, int maxRetries = 15, bool silent = false);
        TelriRa.CoDeSysDeviceTypePlugin.Api.IPluginCommunicationChannel GetPluginCommunicationChannel(AutomationPortal.Api.AutoStart.IStartable startable, string pipe, int maxRetries = 10, bool silent = false);
        TelriRa.CoDeSysDeviceTypePlugin.Api.IPluginCommunicationChannel GetOpenPluginCommunicationChannel();
    }
}

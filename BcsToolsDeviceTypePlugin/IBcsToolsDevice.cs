/*
 * Declares a connectable device exposing two library file lists and a settable minimum version
 * string.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace TelriRa.BcsToolsDeviceTypePlugin
{
    public interface IBcsToolsDevice : IConnectableDevice
    {
        /// <summary>
        /// Getter-only, but callers can still change the returned list's contents.
        /// </summary>
        List<CodesysLibraryFile> RelativeCodesysLibraryFiles { get; }
        List<CodesysLibraryFile> AbsoluteCodesysLibraryFiles { get; }

        string BcsToolsMinimumVersion { get; set; }
    }

}

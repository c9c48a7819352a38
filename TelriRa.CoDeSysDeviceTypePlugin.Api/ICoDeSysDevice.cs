/*
 * Combines the connectable-device, device, change-notification and reference-file contracts. It
 * adds a settable compiler version, a read-only minimum version, and read-only lists of
 * description, library and archive files.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using System.Collections.Generic;
using System.ComponentModel;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    public interface ICoDeSysDevice : IConnectableDevice, IDevice, INotifyPropertyChanged, IReferenceFiles
    {
        string CoDeSysCompilerVersion { get; set; }
        List<DevDescFile> AbsoluteDevDescFiles { get; }
        List<CodesysLibraryFile> AbsoluteCodesysLibraryFiles { get; }
        List<CodesysArchiveFile> AbsoluteCodesysArchiveFiles { get; }
        string CodesysMinimumVersion { get; }
    }
}

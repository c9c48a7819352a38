/*
 * Describes a connectable device with referenced files, exposing its resolution as a WPF Size,
 * whether that resolution is editable, its platform and a minimum version string.
 */
using System.Windows;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.IxDeviceTypePlugin.Api
{
    public enum IxPlatformType
    {
        WinCe6,
        WinXP
    }

    public interface IIxDevice : IConnectableDevice, IReferenceFiles
    {
        Size Resolution { get; }

        bool IsResolutionEditable { get; }

        IxPlatformType Platform { get; }

        string IxMinimumVersion { get; }
    }
}

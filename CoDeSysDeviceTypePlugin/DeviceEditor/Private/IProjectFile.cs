/*
 * Contract for a project file entry: path, type, related and shared flags, with change
 * notifications.
 */
using System;
using System.ComponentModel;

namespace TelriRa.CoDeSysDeviceTypePlugin.DeviceEditor.Private
{
    interface IProjectFile : INotifyPropertyChanged
    {
        string FilePath { get; set; }
        string Type { get; }
        bool Related { get; set; }
        bool Shared { get; set; }
    }
}

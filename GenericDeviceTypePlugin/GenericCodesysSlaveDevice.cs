/*
 * Device type for generic CoDeSys slaves that takes all of its behaviour from CodeSysSlaveDevice;
 * other classes use it as the key type for providers and serialization.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IO;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysPlugin.Contract;
using Microsoft.Win32;

using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.Common.Messages;

namespace GenericDeviceTypePlugin
{
    public class GenericCodesysSlaveDevice : CodeSysSlaveDevice
    {
    }
}

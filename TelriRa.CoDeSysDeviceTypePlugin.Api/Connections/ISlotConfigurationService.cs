/*
 * Declares a service contract with two operations: setting up IO slots on a ConnectionDto using
 * description files and a protocol name, and producing Modbus slave init infos for a device.
 */
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api.Connections
{
    public interface ISlotConfigurationService
    {
        void SetupSlots(ConnectionDto connectionDto, IEnumerable<IOSlotObject> slots, List<DevDescFile> devDescriptionsDescFiles, string protocolName);
        IEnumerable<ModbusSlaveInitInfo> CreateModbusSlaveInitInfos(PortalObject device);
    }
}

/*
 * Contract that applies a Modbus master connection's configuration to the Modbus slave object
 * found by Guid, and clears that configuration again.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.CoDeSysPlugin.Connection;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Services.Objects;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Services
{
    public interface ICodesysParameterConfigurationService
    {
        void Configure(Guid modbusSlaveGuid, ModbusMasterConnectionDto connection);
        void ClearConfigurations(Guid modbusSlaveGuid);
    }

}

/*
 * Provides the shared flow for setting up connections of exactly one DTO type T. The public
 * ConfigureConnections starts a fresh device-name-to-GUID map and rejects the batch if any DTO is
 * not exactly T. It then configures one master connection and each slave in name order through the
 * two abstract steps. Subclasses fill the returned map by calling MapAndRenameDevice. The other
 * helpers edit device objects (always-mapping mode, parameter values) and add DUT content and
 * global variables for the connections.
 */
using TelriRa.CoDeSysPlugin.CodesysObjects;
using TelriRa.CoDeSysPlugin.Contract;
using System;
using System.Collections.Generic;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using System.Linq;
using TelriRa.CoDeSysPlugin.Services.Objects;
using TelriRa.CoDeSysPlugin.Variables;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace TelriRa.CoDeSysPlugin.Services.Connections
{
    internal abstract class ConnectionSetupBase<T> : IConnectionSetup where T : ConnectionDto
    {
        protected readonly ILogService LogService;
        protected readonly ICodesysObjectManager CodesysObjectManager;
        private readonly IDutObjectGenerator m_DutObjectGenerator;
        private readonly IGlobalVariableService m_GlobalVariableService;
        /// <summary>
        /// Null until ConfigureConnections runs, so MapAndRenameDevice can only be used from within
        /// that call.
        /// </summary>
        private Dictionary<string, Guid> m_DeviceToGuidMapping;

        protected ICodesysProjectService CodesysProjectService { get; }

        protected ConnectionSetupBase(
            ILogService logService,
            ICodesysObjectManager codesysObjectManager,
            ICodesysProjectService codesysProjectService,
            IDutObjectGenerator dutObjectGenerator,
            IGlobalVariableService globalVariableService)
        {
            LogService = logService;
            CodesysObjectManager = codesysObjectManager;
            CodesysProjectService = codesysProjectService;
            m_DutObjectGenerator = dutObjectGenerator;
            m_GlobalVariableService = globalVariableService;
        }

        public bool IsSupported(ConnectionDto connectionDto)
        {
            // Requires an exact type match, so a type derived from T is reported as unsupported.
            return connectionDto.GetType() == typeof(T);
        }

        public Dictionary<string, Guid> ConfigureConnections(IEnumerable<ConnectionDto> connections)
        {
            // A new dictionary per call means a map returned earlier is never changed afterwards.
            m_DeviceToGuidMapping = new Dictionary<string, Guid>();

            var ioConnections = connections.ToList();
            if (!ioConnections.Any())
            {
                return m_DeviceToGuidMapping;
            }
            // All or nothing: a single unsupported DTO throws before any connection is configured.
            if (ioConnections.Any(x => !IsSupported(x)))
            {
                throw new NotSupportedException();
            }

            ConfigureConnections(ioConnections.OfType<T>().ToList());
            return m_DeviceToGuidMapping;
        }

        protected virtual void ConfigureConnections(List<T> connections)
        {
            // The master is set up once, before any slave, and its GUID is passed to every slave.
            var masterConnectionGuid = ConfigureMasterConnection(connections);

            // Ordering by name keeps the slave setup order the same whatever order the input
            // arrived in.
            foreach (var connection in connections.OrderBy(x => x.Name))
            {
                ConfigureSlaveConnection(connection, masterConnectionGuid);
            }
        }

        protected abstract void ConfigureSlaveConnection(T connection, Guid masterConnectionGuid);

        protected abstract Guid ConfigureMasterConnection(List<T> connections);

        protected void MapAndRenameDevice(Guid deviceGuid, ConnectionDto connectionDto, string newDeviceName)
        {
            var deviceName = connectionDto.Name;
            var nameWithoutPrefix = CoDeSysProjectConstants.GetNameWithoutPrefix(deviceName);
            // Keys use the name without prefix; Dictionary.Add throws on a duplicate key, so a
            // second connection with the same stripped name fails before its rename.
            m_DeviceToGuidMapping.Add(nameWithoutPrefix, deviceGuid);

            LogService.LogUser($"Renaming device {deviceName} to {newDeviceName}.", LogLevel.Debug);
            CodesysObjectManager.RenameObject(deviceGuid, newDeviceName);
        }

        protected void SetAlwaysUpdateVariablesPropertyOnSubDevice(Guid deviceGuid, AlwaysMappingMode mode)
        {
            using (var device = CodesysObjectManager.EditObject<IDeviceObject>(deviceGuid))
            {
                // Only the first connector implementing IConnector11 is changed; a device with
                // none is left as it is.
                var connector = device.Object.Connectors.OfType<IConnector11>().FirstOrDefault();
                if (connector != null)
                {
                    connector.AlwaysMappingMode = mode;
                    connector.AlwaysMapping = true;
                }
            }
        }

        protected virtual void AddGlobalVariablesForIO(T dto)
        {
            // Parameter-set slots are left out of the DUT; only IO slots become struct members,
            // followed by one global variable named after the connection.
            m_DutObjectGenerator.AddDutContent(dto.Name, dto.Slots.Where(s => s.Type != SlotType.CoDeSysParameterSet &&
                                                                              s.Type != SlotType.SoftMotionParameterSet));

            m_GlobalVariableService.AddGlobalVariable(dto.Name);
        }

        protected void SetupAndCreateBfiDut(IEnumerable<ConnectionDto> bfiConnectionDtos, string structName)
        {
            foreach (var bfiConnectionDto in bfiConnectionDtos)
            {
                var bfiName = CoDeSysProjectConstants.GetNameWithoutPrefix(bfiConnectionDto.Name);
                // Appends one member line per BFI, e.g. "Bfi1 : SomeStruct;" followed by CRLF, to
                // the single shared BFI struct.
                m_DutObjectGenerator.AddDutContent(CoDeSysProjectConstants.AllBfisStructName, $"{bfiName} : {structName};\r\n");
            }
        }

        protected void SetParametersToDevice(Guid deviceGuid, IEnumerable<CoDeSysDevicePropertyDto> coDeSysDevicePropertyDtos, int connectorIndex)
        {
            using (var device = CodesysObjectManager.EditObject<IDeviceObject>(deviceGuid))
            {
                // The caller picks the connector whose host parameter set receives the values.
                var parameterSet = device.Object.Connectors[connectorIndex].HostParameterSet;
                foreach (var coDeSysImageInDto in coDeSysDevicePropertyDtos)
                {
                    // Each parameter is tried on its own, so a failure is logged at Debug level
                    // and the remaining parameters are still set.
                    try
                    {
                        parameterSet.GetParameter(coDeSysImageInDto.ParameterId).Value = coDeSysImageInDto.Value;
                    }
                    catch (Exception)
                    {
                        LogService.LogUser($"Could not set parameterId {coDeSysImageInDto.ParameterId} to {coDeSysImageInDto.Value}", LogLevel.Debug);
                    }
                }
            }
        }
    }
}

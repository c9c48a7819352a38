/*
 * Builds the list of connection descriptions for a CoDeSys-buildable object and records which
 * connected devices are mappable. A programmable IO entry comes first, but only when the object is
 * an IO object on a CoDeSys controller. After it comes one entry for each connected mappable
 * device whose negotiated protocol puts it in slave mode. Each such entry comes from the one
 * matching connection DTO provider, takes protocol parameters from both ends, and has some
 * parameter values formatted with the local port's identifier. Devices reached over a single-type
 * Ethernet port also pull in their own further connections recursively, and GetVariables
 * separately merges an owner's variables with those of its referenced solution parts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Api.Connections;
using TelriRa.CoDeSysDeviceTypePlugin.Connections;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.Common.Messages;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
    public partial class CoDeSysProjectBuilderBase
    {
        protected readonly ISolutionBuilder SolutionBuilder;
        /// <summary>
        /// Recreated empty by GetAllCoDeSysConnections and then filled by AddCoDeSysConnectionDto,
        /// keyed by device name, so read it only after a build. A later device with the same name
        /// overwrites the earlier entry.
        /// </summary>
        protected Dictionary<string, ICoDeSysMappable> CoDeSysMappables;
        /// <summary>
        /// AddCoDeSysConnectionDto needs exactly one of these to match the remote device type,
        /// protocol name and port type.
        /// </summary>
        private readonly IEnumerable<IConnectionDtoProvider> _connectionDtoProviders;
        private readonly IProtocolNegotiator _protocolNegotiator;
        private readonly IMessageService _messageService;
        private readonly ISolutionsService _solutionsService;
        private readonly IRepository<IPortalObject> _portalObjectRepository;

        public CoDeSysProjectBuilderBase(
            ISolutionsService solutionsService,
            IProtocolNegotiator protocolNegotiator,
            IMessageService messageService,
            ISolutionBuilder solutionBuilder,
            [ImportMany] IEnumerable<IConnectionDtoProvider> connectionDtoProviders,
            IRepository<IPortalObject> portalObjectRepository)
        {
            _protocolNegotiator = protocolNegotiator;
            SolutionBuilder = solutionBuilder;
            _messageService = messageService;
            _solutionsService = solutionsService;
            _portalObjectRepository = portalObjectRepository;
            _connectionDtoProviders = connectionDtoProviders;
        }

        /// <summary>
        /// Returns the owner's own variables first, then those of every referenced solution part. A
        /// null owner or a null variable list adds no own variables.
        /// </summary>
        protected List<Variable> GetVariables(IHasVariables variableOwner)
        {
            var result = new List<Variable>();

            if (variableOwner?.Variables != null)
            {
                result.AddRange(variableOwner.Variables);
            }

            // Without a solutions service, referenced parts can't be resolved, so only the owner's
            // own variables are returned.
            if (_solutionsService == null)
            {
                return result;
            }

            var variables = _solutionsService
                .GetReferencedSolutionParts(variableOwner as IDevicePortalObject)
                .SelectMany(x => x.Variables);

            result.AddRange(
                variables);

            return result;
        }

        protected List<ConnectionDto> GetAllCoDeSysConnections(
            IEnumerable<IConnectionObject> connections,
            ICoDeSysBuildable coDeSysBuildable,
            List<DevDescFile> devDescriptionsDescFiles)
        {
            var codeSysConnectionDtos = new List<ConnectionDto>();
            // Each call replaces the previous map, so mappables from an earlier build don't leak
            // into this one.
            CoDeSysMappables = new Dictionary<string, ICoDeSysMappable>();

            var ioSlotObject = coDeSysBuildable as IOObject;
            // Runs before the connection loop, so any programmable IO entry is first in the
            // result.
            GetProgrammableIoConnections(ioSlotObject, codeSysConnectionDtos, devDescriptionsDescFiles);

            AddAllCoDeSysConnections(connections, coDeSysBuildable, codeSysConnectionDtos, devDescriptionsDescFiles);

            return codeSysConnectionDtos;
        }

        protected void GetProgrammableIoConnections(
            IOObject ioSlotObject,
            List<ConnectionDto> connectionDtos,
            List<DevDescFile> devDescriptionsDescFiles)
        {
            // Adds nothing unless the buildable is an IO object whose device is a
            // CoDeSysControllerDevice.
            if (ioSlotObject == null)
            {
                return;
            }

            var runTimeIoObject = ioSlotObject.Device as CoDeSysControllerDevice;

            if (runTimeIoObject == null)
            {
                return;
            }

            var programmableIoDto =
                new ProgrammableIoConnectionDto
                {
                    Name = ioSlotObject.Name,
                    CoDeSysDeviceInfos = new List<CoDeSysDeviceInfo>(runTimeIoObject.CoDeSysDeviceInfos),
                };

            // Slots are configured against the device description files before the DTO is added to
            // the result.
            new SlotConfigurationService(_messageService).SetupSlots(
                programmableIoDto,
                ioSlotObject.Slots,
                devDescriptionsDescFiles,
                "eO");

            connectionDtos.Add(programmableIoDto);
        }

        private void AddAllCoDeSysConnections(
            IEnumerable<IConnectionObject> connections,
            ICoDeSysBuildable coDeSysBuildable,
            List<ConnectionDto> codeSysConnectionDtos,
            List<DevDescFile> devDescriptionsDescFiles)
        {
            // Only concrete ConnectionObject instances are processed; other connection types are
            // skipped.
            foreach (var connection in connections.OfType<ConnectionObject>())
            {
                // The end whose id matches the buildable is the local end. If neither end matches,
                // Second is taken as local and First as remote.
                IConnectedObject buildableConnectedObject =
                    connection.First.Id == coDeSysBuildable.Id ? connection.First : connection.Second;

                IConnectedObject connectedObject =
                    connection.First == buildableConnectedObject ? connection.Second : connection.First;

                AddCoDeSysConnectionDto(
                    codeSysConnectionDtos,
                    devDescriptionsDescFiles,
                    buildableConnectedObject,
                    connectedObject);
            }
        }

        private void AddCoDeSysConnectionDto(
            List<ConnectionDto> connectionDtos,
            List<DevDescFile> devDescriptions,
            IConnectedObject connection,
            IConnectedObject relatedConnection)
        {
            // Only remote devices that are ICoDeSysMappable contribute an entry.
            if (!(relatedConnection.PortalObject is ICoDeSysMappable))
            {
                return;
            }

            var relatedProtocol = _protocolNegotiator.GetProtocol(connection, relatedConnection);
            if (relatedProtocol == null)
            {
                return;
            }

            // An entry is produced only when the negotiated protocol makes the remote device the
            // slave.
            if (relatedProtocol.MasterSlaveMode != MasterSlaveMode.Slave)
            {
                return;
            }

            // The cast throws if a mappable portal object is not also an IDevicePortalObject.
            var relatedDevicePortalObject = (IDevicePortalObject) relatedConnection.PortalObject;

            // Single throws unless exactly one enabled Ethernet or serial port on the remote
            // device has the connection's port name.
            var relatedCommunicationPort = relatedDevicePortalObject.EthernetPorts.Cast<CommunicationPort>()
                .Concat(relatedDevicePortalObject.SerialPorts)
                .Single(x => x.Enabled && x.PortName == relatedConnection.PortName);

            // Single throws if no provider matches, or if more than one provider matches.
            var relatedConnectionDtoProvider = _connectionDtoProviders.Single(x =>
                x.SupportedDeviceType == relatedConnection.PortalObject.Device.GetType() &&
                x.SupportedProtocolName == relatedProtocol.Name &&
                x.SupportedConnectionType == relatedCommunicationPort.GetType());

            var relatedConnectionDto =
                relatedConnectionDtoProvider.Provide(
                    connection, relatedConnection, devDescriptions, relatedProtocol);

            // The local device's protocol parameters are applied here; the remote device's are
            // added after the identifier formatting below.
            AddProtocolParameters(
                (IDevicePortalObject) connection.PortalObject, relatedConnectionDto);

            // The stored value of this parameter is a format string. For example, "Port_{0}" with
            // no CodesysIdentifier and port name "ETH1" becomes "Port_ETH1".
            var idParameter = relatedConnectionDto.PropertyDtos.OfType<CoDeSysDevicePropertyDto>()
                .FirstOrDefault(x => x.ParameterId == 0x30025000);

            if (idParameter != null)
            {
                var devicePortalObject = (IDevicePortalObject) connection.PortalObject;

                // First takes the first port with a matching name and ignores whether it is
                // enabled; it throws if no port matches.
                var connectionIdentifier =
                    devicePortalObject.EthernetPorts.Cast<CommunicationPort>()
                        .Concat(devicePortalObject.SerialPorts)
                        .First(x => x.PortName == connection.PortName)
                        .CodesysIdentifier;

                idParameter.Value = string.Format(idParameter.Value, connectionIdentifier ?? connection.PortName);
            }

            // Retry and history are formatted only when both exist for Mls3. There is no port-name
            // fallback here, so a null identifier formats as an empty string.
            var retryParameter = relatedConnectionDto.PropertyDtos.OfType<CoDeSysDevicePropertyDto>()
                .FirstOrDefault(x => x.ParameterId == 0x0A && x.ProtocolType == ProtocolType.Mls3);

            var historyParameter = relatedConnectionDto.PropertyDtos.OfType<CoDeSysDevicePropertyDto>()
                .FirstOrDefault(x => x.ParameterId == 0x0C && x.ProtocolType == ProtocolType.Mls3);

            if (retryParameter != null && historyParameter != null)
            {
                var devicePortalObject = (IDevicePortalObject) connection.PortalObject;

                var connectionIdentifier =
                    devicePortalObject.EthernetPorts.Cast<CommunicationPort>()
                        .Concat(devicePortalObject.SerialPorts)
                        .First(x => x.PortName == connection.PortName)
                        .CodesysIdentifier;

                retryParameter.Value = string.Format(retryParameter.Value, connectionIdentifier);
                historyParameter.Value = string.Format(historyParameter.Value, connectionIdentifier);
            }

            AddProtocolParameters((IDevicePortalObject) relatedConnection.PortalObject, relatedConnectionDto);

            connectionDtos.Add(relatedConnectionDto);

            // The remote device is recorded by name, and its entry overwrites any earlier one with
            // the same name.
            CoDeSysMappables[relatedConnection.PortalObject.Name] = (ICoDeSysMappable) relatedConnection.PortalObject;

            // Behind a single-type Ethernet port, every repository connection touching the remote
            // device is followed to reach further devices.
            if (relatedCommunicationPort is EthernetPort ethernetPort && ethernetPort.EthernetPortType ==
                EthernetPortType.Single)
            {
                var connectionsToRelatedConnection =
                    _portalObjectRepository
                        .GetOfType<IConnectionObject>()
                        .Where(x => x.First.Id == relatedConnection.PortalObject.Id ||
                                    x.Second.Id == relatedConnection.PortalObject.Id);

                foreach (var connectionsToRelatedConnection2 in connectionsToRelatedConnection)
                {
                    // Takes the end of each connection that is not the remote device.
                    var secondConnectionObject =
                        connectionsToRelatedConnection2.First.Id == relatedConnection.PortalObject.Id
                            ? connectionsToRelatedConnection2.Second
                            : connectionsToRelatedConnection2.First;

                    // Skips devices whose name already matches a DTO name, which stops the same
                    // device from being added twice through this path.
                    if (connectionDtos.All(x => x.Name != secondConnectionObject.PortalObject.Name))
                    {
                        // The original local end is passed on, so each further device is
                        // negotiated against the local port, not against the intermediate device.
                        AddCoDeSysConnectionDto(connectionDtos, devDescriptions, connection,
                            secondConnectionObject);
                    }
                }
            }
        }
    }
}

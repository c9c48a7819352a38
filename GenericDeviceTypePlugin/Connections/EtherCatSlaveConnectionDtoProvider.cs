/*
 * Builds an EtherCAT slave connection DTO for a generic CODESYS slave reached over an Ethernet
 * port, and is exported through MEF as an IConnectionDtoProvider. Provide reads the destination's
 * device description file, asks the injected service for its device info, records the file in the
 * caller's list and appends that info after the protocol's own infos.
 */
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Api.Connections;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using Portal.Api.Contract;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace GenericDeviceTypePlugin.Connections
{
    [Export(typeof(IConnectionDtoProvider))]
    class EtherCatSlaveConnectionDtoProvider : IConnectionDtoProvider
    {
        private readonly ICoDeSysDevDescFileService _CoDeSysDevDescFileService;

        [ImportingConstructor]
        public EtherCatSlaveConnectionDtoProvider(ICoDeSysDevDescFileService CoDeSysDevDescFileService)
        {
            _CoDeSysDevDescFileService = CoDeSysDevDescFileService;
        }

        public Type SupportedDeviceType => typeof(GenericCodesysSlaveDevice);
        public Type SupportedConnectionType => typeof(EthernetPort);
        public string SupportedProtocolName => @"EtherCAT";

        public ConnectionDto Provide(IConnectedObject source, IConnectedObject destination, List<DevDescFile> devDescriptionsDescFiles, IProtocol protocol)
        {
            // The cast has no check, so a destination whose portal object is not a
            // GenericCodesysSlaveObject throws InvalidCastException.
            var deviceDescriptionFile = ((GenericCodesysSlaveObject)destination.PortalObject).AbsoluteDevDescFile;
            var deviceInfo = _CoDeSysDevDescFileService.GetDeviceInfo(deviceDescriptionFile);
            // Adds to the list the caller passed in, so the path is added on every call, even when
            // the list already holds it.
            devDescriptionsDescFiles.Add(new DevDescFile { Path = deviceDescriptionFile });

            // Marks the slave's device info as InApp level before it goes into the DTO.
            deviceInfo.Level = Level.InApp;

            // Concat keeps the protocol's infos first and the slave's info last, and ToList builds
            // a new list, so the protocol's own collection is not changed.
            var genericCodesysSlaveDto = new EtherCatSlaveConnectionDto
            {
                Name = destination.PortalObject.Name,
                CoDeSysDeviceInfos = protocol.CoDeSysDeviceInfos.Concat(new[] { deviceInfo }).ToList(),
                GeneratedCoDeSysGuid = ((ICoDeSysMappable)destination.PortalObject).GeneratedCoDeSysGuid,
            };

            return genericCodesysSlaveDto;
        }
    }
}

/*
 * Builds the CoDeSys connection data for an EtherCAT link into a servo amplifier device. The type,
 * connection type and protocol name properties describe that combination. Provide appends the
 * destination's absolute device description files to the caller's list. It merges protocol and
 * device infos and adds one init parameter entry per browsable ModbusInitProperty on the
 * destination object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Api.Connections;
using TelriRa.CoDeSysPlugin.Contract.Connection;

namespace TelriRa.ServoAmplifierDeviceTypePlugin.Connections
{
	[Export(typeof(IConnectionDtoProvider))]
	internal class EtherCatServoConnectionDtoProvider : IConnectionDtoProvider
	{
		public Type SupportedDeviceType => typeof(ServoAmplifierDevice);

		public Type SupportedConnectionType => typeof(EthernetPort);

		public string SupportedProtocolName => "EtherCAT";

		public ConnectionDto Provide(IConnectedObject source, IConnectedObject destination, List<DevDescFile> devDescriptionsDescFiles, IProtocol protocol)
		{
			// The caller's list is extended in place rather than returned. The casts throw
			// InvalidCastException unless the destination device is an ICoDeSysSlave.
			devDescriptionsDescFiles.AddRange(((ICoDeSysSlave)destination.PortalObject.Device).AbsoluteDevDescFiles);

			var ethercatServoConnectionDto = new EtherCatServoConnectionDto
			{
				Name = destination.PortalObject.Name,
				GeneratedCoDeSysGuid = ((ICoDeSysMappable)destination.PortalObject).GeneratedCoDeSysGuid,
				CoDeSysDeviceInfos = protocol.CoDeSysDeviceInfos.Concat(((ICoDeSysSlave)destination.PortalObject.Device).CoDeSysDeviceInfos).ToList()
			};

			foreach (var property in ((IDevicePortalObject)destination.PortalObject).Properties.OfType<ModbusInitProperty>().Where(e => e.IsBrowsable))
			{
				var deviceInitParameters = new CoDeSysDeviceBfiInitParameterDto
				{
					Name = property.Name,
					Offset = property.Offset,
					BitSize = property.Bit,
					Value = property.Value,
					DefaultValue = property.DefaultValue
				};
				// DeviceId is only assigned inside the loop, so with no browsable init property it
				// keeps its default value.
				ethercatServoConnectionDto.DeviceId = destination.PortalObject.Device.Id;
				ethercatServoConnectionDto.CoDeSysDeviceInitParameterDtos.Add(deviceInitParameters);
			}

			return ethercatServoConnectionDto;
		}
	}
}

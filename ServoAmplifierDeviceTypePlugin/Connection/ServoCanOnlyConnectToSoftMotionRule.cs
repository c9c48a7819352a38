/*
 * Checks a proposed connection so that a servo amplifier can only end up linked to a soft motion
 * device. A connection passes at once if neither endpoint nor anything already connected to either
 * endpoint is a servo amplifier. Otherwise, if neither end is a master, the existing master
 * decides; if one end is a master, one of the two ends must be soft motion.
 */
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.SoftControlDeviceTypePlugin.Api;

namespace TelriRa.ServoAmplifierDeviceTypePlugin.Connection
{
	[Export(typeof(IConnectionRule))]
	internal class ServoCanOnlyConnectToSoftMotionRule : IConnectionRule
	{
		private readonly IConnectionsService _connectionsService;

		[ImportingConstructor]
		public ServoCanOnlyConnectToSoftMotionRule(IConnectionsService connectionsService)
		{
			_connectionsService = connectionsService;
		}

		public string GetErrorMessage(IConnector source, IConnector destination)
		{
			return $"Servoamplifier can only connect to Soft motion";
		}

		public bool IsConnectionValid(IConnector source, IConnector destination)
		{
			// Connected objects of both ends are checked so that an indirect link to a servo
			// amplifier still triggers the rule.
			if (!(source.PortalObject.Device is ServoAmplifierDevice) && !(destination.PortalObject.Device is ServoAmplifierDevice)
				&& !_connectionsService.GetAllConnectedObjects(source.PortalObject).Concat(_connectionsService.GetAllConnectedObjects(destination.PortalObject)).Any(e => e.Device is ServoAmplifierDevice))
			{
				return true;
			}

			if (!_connectionsService.IsMaster((IDevicePortalObject)source.PortalObject) && !_connectionsService.IsMaster((IDevicePortalObject)destination.PortalObject))
			{
				// The source's master wins when both sides have one; with no master yet the link
				// is allowed.
				var connectedMaster = _connectionsService.GetConnectedMaster(source.PortalObject) ?? _connectionsService.GetConnectedMaster(destination.PortalObject);
				
				if (connectedMaster == null)
				{
					return true;
				}

				return connectedMaster.Device is SoftMotionDevice;
			}

			if (source.PortalObject.Device is SoftMotionDevice || destination.PortalObject.Device is SoftMotionDevice)
			{
				return true;
			}

			return false;
		}
	}
}

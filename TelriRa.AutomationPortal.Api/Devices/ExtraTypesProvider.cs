/*
 * Supplies three device-related types to the serialization layer as extra types; each read of
 * ExtraTypes builds a new array.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Serialization;

namespace TelriRa.AutomationPortal.Api.Devices
{
	[Export(typeof(IExtraTypesProvider))]
	internal class ExtraTypesProvider : IExtraTypesProvider
	{
		public Type[] ExtraTypes
		{
			get
			{
				return new[]
				{
					 typeof( Devices.Action ),
					 typeof( Devices.ConnectableDevice ),
					 typeof( ConnectableDevicePortalObject ),
				};
			}
		}
	}
}

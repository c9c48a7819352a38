/*
 * Exported through MEF as the portal object creator for CloudDevice, it turns a device into a
 * CloudPortalObject. The object takes the device's name and gets a custom port named by the
 * telemetry constant.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Devices;
using System;
using System.ComponentModel.Composition;
using TelriRa.ValriTec.WarpPlugin.Device;

namespace TelriRa.ValriTec.WarpPlugin.Workspace
{
    [Export(typeof(IPortalObjectCreatorProvider))]
    internal sealed class CloudPortalObjectCreatorProvider : IPortalObjectCreatorProvider
    {
        /// <summary>
        /// Reports CloudDevice as the device type this creator serves.
        /// </summary>
        public Type SupportedType
        {
            get
            {
                return typeof(CloudDevice);
            }
        }

        public IPortalObject Create(IDevice device)
        {
            if(device is null)
            {
                throw new ArgumentNullException(nameof(device));
            }

            // The as cast yields null for a device that is not a CloudDevice; the object then has
            // a null Device but still takes the device's name.
            var cloudDevice = device as CloudDevice;
            return new CloudPortalObject
            {
                Device = cloudDevice,
                Name = device.Name,
                CloudPort = new CustomPort
                {
                    PortName = ValvilioTelemetryConstants.ValvilioTelemetryName
                },
            };
        }

        public IPortalObject CreateFromImport(IDevice device, string[] projectPaths, bool absolutePath)
        {
            throw new NotImplementedException();
        }

        public void OnCopied(IPortalObject portalObject)
        {
        }
    }
}

/*
 * Creates the portal object for an IO device and prepares objects that were copied. Create takes
 * its name from a new subproject path, falling back to the plug-in's default IO name when the
 * device has no portal object name. It then copies the device, its template key and its power into
 * a new IOObject with fixed read and write offsets. OnCopied re-enables slot changes, re-checks
 * slot order and power, and clears the copied CoDeSys GUID.
 */
namespace TelriRa.IODeviceTypePlugin
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Devices;
    using TelriRa.AutomationPortal.Api.IOs;
    using TelriRa.AutomationPortal.Api.Project;
    using TelriRa.CoDeSysDeviceTypePlugin.Api;
    using TelriRa.IODeviceTypePlugin.Brand;

    [Export(typeof(IPortalObjectCreatorProvider))]
    internal partial class IOPortalObjectCreatorProvider : IPortalObjectCreatorProvider
    {
        private readonly IProjectPropertiesService projectPropertiesService;

        [ImportingConstructor]
        public IOPortalObjectCreatorProvider(IProjectPropertiesService projectPropertiesService)
        {
            this.projectPropertiesService = projectPropertiesService;
        }

        public Type SupportedType
        {
            get { return typeof(IODevice); }
        }

        public IPortalObject Create(IDevice device)
        {
            var ioDevice = (IODeviceBase)device;

            var newIoObjectPath =
                this.projectPropertiesService.GetRelativeNewSubprojectPath(device.PortalObjectName ?? PluginBrandTexts
                                                                                                      .DefaultIOName);

            var ioObject = new IOObject(true)
            {
                Device = (Device)ioDevice,
                RelativeDataTemplateKey = ((Device) ioDevice).RelativeDataTemplateKey,
                Name = Path.GetFileNameWithoutExtension(newIoObjectPath),
                Power = ioDevice.Power,
                ReadOffset = 0,
                WriteOffset = 2048
            };

            return ioObject;
        }

        public void OnCopied(IPortalObject portalObject)
        {
            var ioObject = (IOObject)portalObject;

            ioObject.EnableSlotCollectionChanges();
            ioObject.VerifySlotOrderAndPowerConsumption();
            // Setting Guid.Empty drops the identifier carried over from the source object, so the
            // copy does not share it.
            ioObject.GeneratedCoDeSysGuid = Guid.Empty;
        }
    }
}

/*
 * Builds an IOSlotObject portal object from an IOSlotDevice and is exported through MEF as the
 * portal object creator for that device type. Create checks the device type and takes the slot
 * name from a new subproject path given by the project properties service. It copies the template
 * key, power and raw range, then turns the entries of the first struct definition into pins.
 * Unpack recurses through unnamed entries, so only named entries become pins. Import is not
 * supported, and copying needs no extra step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using System.IO;
using TelriRa.IODeviceTypePlugin.Brand;

namespace TelriRa.IODeviceTypePlugin
{
    [Export(typeof(IPortalObjectCreatorProvider))]
    internal class IOSlotPortalObjectCreatorProvider : IPortalObjectCreatorProvider
    {
        private readonly IProjectPropertiesService mProjectPropertiesService;

        [ImportingConstructor]
        public IOSlotPortalObjectCreatorProvider(IProjectPropertiesService projectPropertiesService)
        {
            this.mProjectPropertiesService = projectPropertiesService;
        }

        public Type SupportedType => typeof(IOSlotDevice);

        public IPortalObject Create(IDevice device)
        {
            var ioSlot = new IOSlotObject();
            // Any device that is not an IOSlotDevice, null included, is rejected with an
            // ArgumentException that names the expected type.
            if (!(device is IOSlotDevice ioSlotDevice))
            {
                throw new ArgumentException(string.Format(Strings.InvalidDeviceType, typeof(IOSlotDevice).Name));
            }

            ioSlot.Device = ioSlotDevice;

            // The device's portal object name is used when set, otherwise the brand default IO
            // name.
            var relativePath = this.mProjectPropertiesService.GetRelativeNewSubprojectPath(device.PortalObjectName ?? PluginBrandTexts.DefaultIOName);

            ioSlot.RelativeDataTemplateKey = device.RelativeDataTemplateKey;
            // Only the file name without its extension becomes the slot name, so a path ending in
            // "Sub\Slot1.proj" gives "Slot1".
            ioSlot.Name = Path.GetFileNameWithoutExtension(relativePath);
            ioSlot.Power = ioSlotDevice.Power;
            ioSlot.RawMin = ioSlotDevice.RawMin;
            ioSlot.RawMax = ioSlotDevice.RawMax;

            // Only the first struct definition is read, and with none the slot gets no pins.
            // Unpack is lazy, so entries are walked as the loop pulls them.
            var slots = this.Unpack(ioSlotDevice.StructDefinitions.Take(1).SelectMany(structDef => structDef.StructEntries));

            foreach (var slot in slots)
            {
                var pin = new IOPin(ioSlot) { Name = slot.Name, IsInput = slot.IsInput };

                ioSlot.Pins.Add(pin);
            }

            return ioSlot;
        }

        public IPortalObject CreateFromImport(IDevice device, string[] projectPaths, bool absolutePath)
        {
            throw new NotSupportedException();
        }

        public void OnCopied(IPortalObject portalObject)
        {
        }

        /// <summary>
        /// Flattens depth first. An entry with a null or empty name is replaced by its own entries,
        /// in order and at any depth. A named entry is yielded as it is, and its children are not
        /// visited.
        /// </summary>
        private IEnumerable<SlotStructEntry> Unpack(IEnumerable<SlotStructEntry> slots)
        {
            foreach (var slot in slots)
            {
                if (string.IsNullOrEmpty(slot.Name))
                {
                    var unpacked = this.Unpack(slot.StructEntries);

                    foreach (var entry in unpacked)
                    {
                        yield return entry;
                    }
                }
                else
                {
                    yield return slot;
                }
            }
        }
    }
}

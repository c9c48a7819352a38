/*
 * Keeps an in-memory registry of devices keyed by id, filled by running every imported device
 * provider in parallel. Reads hand out either the stored instance or a deep copy made by a
 * serialize/deserialize round trip, with contextual information added to the copy. Saves write
 * files through the serialization service and log serialization failures instead of throwing. The
 * name-based save, removal and full reload rebuild the registry, while the other saves and
 * single-device refreshes change one entry. Subscribers to DevicesUpdated are notified after each
 * full reload or single-device refresh.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Composition;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Import;
using TelriRa.AutomationPortal.Api.Serialization;
using Microsoft.Practices.Prism.Logging;
using Re = TelriRa.Warp.Properties.Resources;

namespace TelriRa.AutomationPortal.Devices.Private
{
    [Export(typeof(IDeviceService))]
    internal class DeviceService : IDeviceService
    {
        private readonly ILoggerFacade _logger;
        private readonly IExtraTypesImportingSerializationService _extraTypesImportingSerializationService;
        private readonly IEnumerable<IDeviceProvider> _deviceProviders;
        private readonly TypeBasedProviders<IDeviceLocalizer> _deviceLocalizers;
        /// <summary>
        /// Keyed by device id; a concurrent dictionary because providers add to it from parallel
        /// threads in LoadDevices.
        /// </summary>
        private readonly ConcurrentDictionary<string, DeviceData> _devices;
        private readonly IDeviceInformationProvider _deviceInformationProvider;
        private readonly IDeviceResourceService _deviceResourceService;
        private EventHandler _devicesUpdated;

        [ImportingConstructor]
        public DeviceService(ILoggerFacade logger, IExtraTypesImportingSerializationService extraTypesImportingSerializationService, [ImportMany] IEnumerable<IDeviceLocalizer> deviceLocalizers, [ImportMany] IEnumerable<IDeviceProvider> deviceProviders, IDeviceInformationProvider deviceInformationProvider, IDeviceResourceService deviceResourceService)
        {
            _deviceResourceService = deviceResourceService;
            _logger = logger;
            _extraTypesImportingSerializationService = extraTypesImportingSerializationService;
            _deviceProviders = deviceProviders;
            _deviceInformationProvider = deviceInformationProvider;
            _devices = new ConcurrentDictionary<string, DeviceData>();
            // The first load runs during construction, when DevicesUpdated can have no subscribers
            // yet.
            ReloadDevices();
            _deviceLocalizers = new TypeBasedProviders<IDeviceLocalizer>(deviceLocalizers, d => d.SupportedType);
        }

        public event EventHandler DevicesUpdated
        {
            add
            {
                EventHandler h;
                EventHandler prev = _devicesUpdated;
                do
                {
                    h = prev;
                    // Lock-free add: swaps in the combined delegate only if the field still equals
                    // the snapshot; otherwise CompareExchange returns the newer value and the loop
                    // retries with it.
                    prev = System.Threading.Interlocked.CompareExchange(ref _devicesUpdated, h + value, prev);
                } while (h != prev);
            }
            remove
            {
                EventHandler h;
                EventHandler prev = _devicesUpdated;
                do
                {
                    h = prev;
                    prev = System.Threading.Interlocked.CompareExchange(ref _devicesUpdated, h - value, prev);
                } while (h != prev);
            }
        }

        /// <summary>
        /// Returns null for an unknown id. With clone false the caller gets the shared stored
        /// instance, so changes to it affect every later caller.
        /// </summary>
        public IDevice Get(string id, bool clone = true)
        {
            if (!_devices.TryGetValue(id, out var device))
                return null;
            if (clone)
            {
                var d = DeepClone(device.Device);
                _deviceInformationProvider.AddContextualInformation(d);
                return d;
            }
            return device.Device;
        }

        public TDevice DeepClone<TDevice>(TDevice obj) where TDevice : IDevice
        {
            TDevice copy;
            using (var ms = new MemoryStream())
            {
                // Uses the runtime type rather than TDevice, so members of derived device types
                // survive the round trip.
                _extraTypesImportingSerializationService.Serialize(obj.GetType(), ms, obj);
                // Rewinds the stream so deserialization reads what was just written from the
                // start.
                ms.Position = 0;
                copy = (TDevice)_extraTypesImportingSerializationService.Deserialize(obj.GetType(), ms);
            }
            return copy;
        }

        public bool Exists(string deviceId) => _devices.ContainsKey(deviceId);

        /// <summary>
        /// Unlike Get, an unknown id throws KeyNotFoundException here.
        /// </summary>
        public string GetDeviceFilePath(string id) => _devices[id].FileName;

        /// <summary>
        /// Lazily yields top-level objects whose non-null DeviceId is unknown, then sub objects of
        /// any IHasSubPortalObjects, one level deep only. A container can be yielded both itself
        /// and through its sub objects.
        /// </summary>
        public IEnumerable<IPortalObject> GetMissingDevices(IPortalObject[] portalObjects)
        {
            foreach (var portalObject in portalObjects.Where(IsMissingDevice))
                yield return portalObject;

            foreach (var subProportalObjects in portalObjects.OfType<IHasSubPortalObjects>())
            {
                if (subProportalObjects.SubPortalObjects == null) continue;
                foreach (var subPortalObject in subProportalObjects.SubPortalObjects)
                {
                    if (subPortalObject.DeviceId == null || Exists(subPortalObject.DeviceId)) continue;
                    yield return subPortalObject;
                }
            }
        }

        /// <summary>
        /// An unknown id falls through to the name-based save, which picks a path and reloads. A
        /// known id overwrites that id's recorded file without reloading, so the registry keeps its
        /// old instance.
        /// </summary>
        public async Task SaveDeviceAsync(string id, Device device)
        {
            if (!_devices.ContainsKey(id))
            {
                await SaveDeviceAsync(device);
                return;
            }

            var deviceData = _devices[id];
            await WriteDeviceFileAsync(deviceData.FileName, device);
        }

        public async Task SaveDeviceAsync(Device device)
        {
            // Devices without a name are silently not saved.
            if (string.IsNullOrEmpty(device.Name)) return;
            if (device.DeviceFilePath == null)
                device.DeviceFilePath = Path.Combine(_deviceResourceService.CustomDevicesResourcePath, device.Name + DeviceProvider.DeviceWildcard.TrimStart('*'));
            await WriteDeviceFileAsync(device.DeviceFilePath, device);
            ReloadDevices();
        }

        public async Task SaveDeviceAsAsync(Device device, string fileName)
        {
            await WriteDeviceFileAsync(fileName, device);
            // Sets the entry even if the write failed and was only logged, and raises no
            // DevicesUpdated.
            _devices[device.Id] = new DeviceData(device, fileName);
        }

        public void Remove(string name)
        {
            // Throws KeyNotFoundException if the key is absent.
            var path = _devices[name].Device.DeviceFilePath;
            try
            {
                // Delete errors are swallowed so the reload still runs; if the file survives, the
                // device reappears after reloading.
                File.Delete(path);
            }
            catch (Exception)
            {
                // ignored
            }
            ReloadDevices();
        }

        public IDevice GetByName(string name)
        {
            // Several devices can share a name: the one with the highest Version wins, and the
            // result is null when none matches.
            return _devices.Values.Select(d => d.Device)
                .Where(d => d.Name == name)
                .OrderByDescending(d => d.Version).FirstOrDefault();
        }

        public IEnumerable<IDevice> GetAll()
        {
            return _devices.Values.Select(d => d.Device);
        }

        public IDevice GetDeviceFromDeviceLocalizer(Type deviceType, string[] args)
        {
            var localizer = _deviceLocalizers.Provide(deviceType, true);
            // Matches the exact runtime type, so devices of subclasses are not passed to the
            // localizer.
            var devices = GetAll().Where(d => d.GetType() == deviceType);
            return localizer.GetDevice(devices, args);
        }

        public void ReloadDevice(IDevice device)
        {
            // Adds or replaces the entry under the device's id, using its own DeviceFilePath as
            // the file name.
            _devices[device.Id] = new DeviceData(device, device.DeviceFilePath);
            _deviceInformationProvider.AddContextualInformation(device);
            OnDeviceUpdated();
        }

        public void ReloadDevices()
        {
            // Readers running during a reload can see an empty or partly filled registry.
            _devices.Clear();
            Parallel.ForEach(_deviceProviders, LoadDevices);
            OnDeviceUpdated();
        }

        private async Task WriteDeviceFileAsync(string fileName, Device device)
        {
            try
            {
                await _extraTypesImportingSerializationService.SerializeAsync(fileName, device);
            }
            catch (SerializationException e)
            {
                // Logged rather than rethrown, so awaiting callers continue as if the write
                // succeeded.
                _logger.Error(Re.ErrorWhileDevice.InvariantFormat(device.Id), e, Re.Warp_DeviceService_Title);
            }
        }

        private void OnDeviceUpdated()
        {
            // copy to prevent that it's set to null in another thread
            var handler = _devicesUpdated;
            handler?.Invoke(this, EventArgs.Empty);
        }

        private bool IsMissingDevice(IPortalObject o)
        {
            return o.DeviceId != null && !Exists(o.DeviceId);
        }

        private void LoadDevices(IDeviceProvider provider)
        {
            foreach (var d in provider.LoadDevices())
            {
                // The first provider to add an id keeps it. Because providers run in parallel,
                // which one is first is not fixed across reloads.
                if (!_devices.TryAdd(d.Key, d.Value))
                {
                    _logger.Warning(Re.WARP_DeviceServiceDeviceWithTheIdIsAlreadyLoaded0ItWillNotBeUsedAgain + d.Key, Re.Warp_DeviceService_Title, Re.WARP_DuplicateDevice);
                    continue;
                }
                // Contextual information is added only to devices that were actually registered.
                _deviceInformationProvider.AddContextualInformation(d.Value.Device);
            }
        }
    }
}

/*
 * Loads every device definition found in the resource folders into a dictionary keyed by device
 * Id. Include files are parsed first into a cache keyed by file name; each device file is then
 * read, its MOBL placeholder elements are replaced by the cached include content, and the expanded
 * XML is deserialized either as a Device or as a type named by the root element. Files that fail
 * are logged and skipped, so one bad file does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Linq;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.Common.Messages;
using TelriRa.CommonSystemServices.IO;
using Microsoft.Practices.Prism.Logging;

namespace TelriRa.AutomationPortal.Devices.Private
{
  [Export(typeof(IDeviceProvider))]
  class DeviceProvider : IDeviceProvider
  {
    public const string DeviceWildcard = "*.warpdevice.xml";
    public const string IncludeWildcard = "*.warpinclude.xml";
    private readonly IFileService _fileService;
    private readonly IDeviceResourceService _deviceResourceService;
    private readonly ILoggerFacade _logger;
    private readonly IExtraTypesImportingSerializationService _serializationService;

    [ImportingConstructor]
    public DeviceProvider(IFileService fileService, IDeviceResourceService deviceResourceService, ILoggerFacade logger, IMessageService messageService, IExtraTypesImportingSerializationService serializationService)
    {
      _fileService = fileService;
      _deviceResourceService = deviceResourceService;
      _logger = logger;
      _serializationService = serializationService;
    }

    public IDictionary<string, DeviceData> LoadDevices()
    {
      var deviceIdPatterns = new Dictionary<string, List<XElement>>();

      // Keys are bare file names, matched later against the IDRE attribute of placeholder
      // elements; each value holds the top-level child elements of that include file.
      foreach (var pattern in _fileService.EnumerateFiles(_deviceResourceService.ResourcePath, IncludeWildcard).ToList())
        deviceIdPatterns.Add(Path.GetFileName(pattern), XElement.Parse(File.ReadAllText(pattern)).Elements().ToList());

      IDictionary<string, DeviceData> devices = new Dictionary<string, DeviceData>();
      // Only include files from ResourcePath are cached, but device files come from both the
      // standard and the custom device folders.
      var patterns = _fileService.EnumerateFiles(_deviceResourceService.ResourcePath, DeviceWildcard)
          .Concat(_fileService.EnumerateFiles(_deviceResourceService.CustomDevicesResourcePath, DeviceWildcard)).ToList();
      // Files are deserialized in parallel, so which of two devices sharing an Id is kept depends
      // on completion order.
      Parallel.ForEach(patterns, pattern =>
      {
        try
        {
          var device = _deserializeDevice(pattern, deviceIdPatterns);
          if (device == null)
            return;

          var deviceData = new DeviceData(device, pattern);
          // The lock serializes the check and add on the shared result dictionary across parallel
          // workers.
          lock (devices)
          {
            if (!devices.ContainsKey(device.Id))
              devices.Add(device.Id, deviceData);
            else
              _logger.Error($"The device '{device.Name}' was not loaded due to having an identical Id as another device.", nameof(DeviceProvider), nameof(LoadDevices));

          }
        }
        catch (Exception ex)
        {
          // Exceptions not caught inside _deserializeDevice, such as a placeholder naming an
          // include that is not cached, end up here.
          _logger.Error($"Device not loaded from {pattern}", ex, nameof(DeviceProvider), nameof(LoadDevices));
        }
      });

      return devices;
    }

    private IDevice _deserializeDevice(string filePath, Dictionary<string, List<XElement>> cache)
    {
      try
      {
        IDevice device;
        var usedMobiles = new List<string>();
        using (var stream = _fileService.GetFileStream(filePath, FileMode.Open))
        {
          XDocument doc;
          using (var reader = new StreamReader(stream))
            doc = XDocument.Parse(reader.ReadToEnd());


          // Placeholders are expanded before deserializing, so the deserializer sees the included
          // elements as ordinary content.
          _extractMobiles(usedMobiles, doc.Root, cache);


          using (var stream2 = new MemoryStream())
          {
            doc.Save(stream2);
            // Rewinding is required because Save leaves the position at the end of the stream.
            stream2.Position = 0;

            // A root not named "device" (compared case-insensitively) is treated as an instrument
            // whose concrete type is looked up by name; a "device" root deserializes as Device.
            if (doc.Root != null && !string.Equals(doc.Root.Name.LocalName, "device", StringComparison.OrdinalIgnoreCase))
              device = _deserializeInstruments(doc, stream2);
            else
              device = _serializationService.Deserialize<Device>(stream2);
          }
        }

        if (device == null)
          return null;

        device.DeviceFilePath = filePath;
        // Include ids become paths beside the device file, e.g. "x.warpinclude.xml" for
        // /res/a.warpdevice.xml becomes /res/x.warpinclude.xml.
        device.IncludedFiles = usedMobiles.Select(x => Path.Combine(Path.GetDirectoryName(device.DeviceFilePath), x)).ToList();

        return device;

      }
      catch (SerializationException ex)
      {
        _logger.Error($"Device '{filePath}' not loaded.", ex, nameof(DeviceProvider), nameof(LoadDevices));
      }
      return null;
    }

    private IDevice _deserializeInstruments(XDocument instrument, MemoryStream stream)
    {
      var root = instrument.Root;
      var attrContentPrefix = root?.Attribute("ContentPrefix");
      var prefix = attrContentPrefix?.Value;
      // The type name is prefix plus root name, e.g. ContentPrefix "Foo.Bar" and root Scope give
      // "Foo.Bar.Scope"; without the attribute it becomes ".Scope".
      var type = _selectDeviceType(prefix + "." + instrument.Root.Name.LocalName);

      if (type != null)
        return _serializationService.Deserialize(type, stream) as IDevice;

      _logger.Error($"Device of type '{instrument.Root.Name.LocalName}' is not supported", "DeviceProvider",
          "LoadDevices");
      return null;

    }

    private static Type _selectDeviceType(string typeName)
    {
      // Every loaded assembly is searched with a case-insensitive lookup, and the first match
      // wins.
      return
        AppDomain.CurrentDomain.GetAssemblies()
          .Select(assembly => assembly.GetType(typeName, false, true))
          .FirstOrDefault(type => type != null);
    }

    private static void _extractMobiles(List<string> mobileIds, XElement element, Dictionary<string, List<XElement>> deviceIdPatterns)
    {
      // Any element whose name contains MOBL is a placeholder; the ToList snapshot lets
      // placeholders be removed while iterating.
      foreach (var mobile in element.Elements().Where(x => x.Name.ToString().IndexOf("MOBL", StringComparison.InvariantCultureIgnoreCase) != -1).ToList())
      {
        var mobileId = mobile.Attribute("IDRE").Value;
        // Included elements are appended at the end of the parent, not at the placeholder's
        // position; they are still parented in the cache, so Add inserts copies and the cache
        // stays unchanged.
        element.Add(deviceIdPatterns[mobileId]);
        mobileIds.Add(mobileId);
        mobile.Remove();
      }

      // Recursion also visits the newly added included elements, so placeholders inside includes
      // are expanded too.
      foreach (var childMobile in element.Elements())
        _extractMobiles(mobileIds, childMobile, deviceIdPatterns);
    }
  }
}

/*
 * Reads a device description XML file through the injected file service and takes the type, id and
 * version from its DeviceIdentification element. The throwing GetDeviceInfo delegates to the
 * out-parameter overload. That overload loads the document and runs the three private lookups
 * against the root's namespace.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TelriRa.CommonSystemServices.IO;
using TelriRa.CoDeSysDeviceTypePlugin.Api;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
  [Export(typeof(ICoDeSysDevDescFileService))]
  internal class CoDeSysDevDescFileService : ICoDeSysDevDescFileService
  {
    private readonly IFileService _fileService;

    [ImportingConstructor]
    public CoDeSysDevDescFileService(IFileService fileService)
    {
      _fileService = fileService;
    }


    /// <summary>
    /// Turns a false result from the overload (no document or no root) into an InvalidDataException
    /// that names the path.
    /// </summary>
    public Portal.Api.Contract.CoDeSysDeviceInfo GetDeviceInfo(string path)
    {
      if (GetDeviceInfo(path, out var deviceType, out var deviceId, out var deviceVersion))
      {
        return new Portal.Api.Contract.CoDeSysDeviceInfo
        {
          Id = deviceId,
          Version = deviceVersion,
          Type = deviceType
        };
      }
      throw new InvalidDataException($"Unable to get device info from file \"{path}\".");
    }

    public bool GetDeviceInfo(string path, out int deviceType, out string deviceId, out string deviceVersion)
    {
      // These defaults are what callers see when the method returns false.
      deviceType = 0;
      deviceId = string.Empty;
      deviceVersion = string.Empty;

      var document = _fileService.GetXDocument(path);
      if (document?.Root == null)
      {
        return false;
      }

      // Element names are qualified with the root's own namespace, so a file with a default
      // namespace still matches.
      var ns = document.Root.Name.Namespace;

      deviceType = GetDeviceType(document, ns);
      deviceId = GetDeviceId(document, ns);
      deviceVersion = GetDeviceVersion(document, ns);
      return true;
    }

    private static int GetDeviceType(XContainer document, XNamespace ns)
    {
      // Only the first DeviceIdentification counts, and with none First throws. The Type text must
      // parse as a 16-bit integer, so "4096" gives 4096 while "70000" throws an OverflowException.
      return short.Parse(document.Descendants(ns + "DeviceIdentification").Select(x => x.Element(ns + "Type"))
        .First().Value);
    }

    private static string GetDeviceId(XContainer document, XNamespace ns)
    {
      return document.Descendants(ns + "DeviceIdentification").Select(x => x.Element(ns + "Id")).First().Value;
    }

    private static string GetDeviceVersion(XContainer document, XNamespace ns)
    {
      return document.Descendants(ns + "DeviceIdentification").Select(x => x.Element(ns + "Version")).First().Value;
    }
  }
}

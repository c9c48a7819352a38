/*
 * Builds a device id by joining a primary id and a hardware id read from an XML description file.
 * For(path) reads both from the file's ELFO root, and when the hardware id is absent it follows an
 * ELFS reference to a second file. Any unreadable file, missing element or empty part yields an
 * empty string rather than an exception.
 */
using System;
using System.IO;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CommonSystemServices.IO;
using System.Xml.Linq;

namespace TelriRa.AutomationPortal.Devices.Private
{
  class DeviceIdProvider
  {
    private readonly IFileService _fileService;

    public DeviceIdProvider(IFileService fileService)
    {
      _fileService = fileService;
    }

    public string For(string xmlFilePath)
    {
      var doc = TryGetXdocFromFile(xmlFilePath);
      if (doc != null)
      {
        // Element on the document returns the root only when the root itself is named ELFO.
        var browserElement = doc.Element("ELFO");
        if (browserElement != null)
        {
          string browserHardwareId = null;
          var deviceTypeElement = browserElement.Element("DEDF");
          if (deviceTypeElement != null)
            browserHardwareId = deviceTypeElement.Value;

          var hardwareId = browserElement?.Element("AVID")?.Value;
          if (!string.IsNullOrEmpty(hardwareId))
            return For(browserHardwareId, hardwareId);

          // The reference is used only when no non-empty AVID was found directly under ELFO.
          var filePath = browserElement?.Element("ELFS")?.Attribute("refuri")?.Value;
          if (string.IsNullOrWhiteSpace(filePath))
            return string.Empty;
          // A relative refuri is resolved against the directory of the first file; an absolute one
          // is kept as is by Path.Combine.
          var filePath2 = Path.Combine(Path.GetDirectoryName(xmlFilePath) ?? string.Empty, filePath);
          var doc2 = TryGetXdocFromFile(filePath2);
          hardwareId = doc2?.Element("ELFS")?.Element("AVID")?.Value;
          return For(browserHardwareId, hardwareId);
        }
      }

      return string.Empty;

    }

    private XDocument TryGetXdocFromFile(string xmlFilePath)
    {
      try
      {
        // Any exception from reading or parsing is swallowed, so callers only need to check for
        // null.
        return _fileService.GetXDocument(xmlFilePath);
      }
      catch
      {
        return null;
      }
    }

    public static string For(string primaryId, string idToRemove)
    {
      // Example: "DEV" and "42" give "DEV_42"; a blank primary id or a null or empty second id
      // gives an empty string.
      if (string.IsNullOrWhiteSpace(primaryId) || string.IsNullOrEmpty(idToRemove))
        return string.Empty;

      return primaryId + "_" + idToRemove;
    }
  }
}

using System;
using System.Collections.Generic;
using System.Windows;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.IxDeviceTypePlugin.Api;
using System.Linq;
using System.Xml.Serialization;

namespace TelriRa.SoftControlDeviceTypePlugin.Api
{
    /// <summary>
    /// Marked Serializable. Persisted values go through the base GetValue/SetValue store, apart
    /// from the plain auto-properties.
    /// </summary>
    [Serializable]
    public class SoftControlDevice : ConnectableDevice, ISoftControlDevice, ICoDeSysDevice, IIxDevice
    {
        /// <summary>
        /// The device's minimum Ix version
        /// </summary>
        public string IxMinimumVersion { get; set; }
        /// <summary>
        /// The device's minimum Codesys version
        /// </summary>
        public string CodesysMinimumVersion { get; set; }
        /// <summary>
        /// The device's resolution
        /// </summary>
        public Size Resolution
        {
            get => GetValue<Size>();
            set => SetValue(value);
        }

        /// <summary>
        /// The IX platform supported by this device class
        /// </summary>
        public IxPlatformType Platform
        {
            get => GetValue<IxPlatformType>();
            set => SetValue(value);
        }

        /// <summary>
        /// The absolute devdesc files for the device (used for runtime only)
        /// </summary>
        [XmlIgnore]
        public List<DevDescFile> AbsoluteDevDescFiles
        {
            // XmlIgnore keeps absolute paths out of saved XML. Only the relative lists are
            // persisted, and they are what Files reports.
            get => GetValue<List<DevDescFile>>();
            set => SetValue(value);
        }

        /// <summary>
        /// The relative devdesc files for the device (used for deserialisation only)
        /// </summary>
        public List<DevDescFile> RelativeDevDescFiles
        {
            get => GetValue<List<DevDescFile>>();
            set => SetValue(value);
        }

        /// <summary>
        /// The absolute Codesys archive files for the device (used for runtime only)
        /// </summary>
        [XmlIgnore]
        public List<CodesysArchiveFile> AbsoluteCodesysArchiveFiles
        {
            get => GetValue<List<CodesysArchiveFile>>();
            set => SetValue(value);
        }

        /// <summary>
        /// The absolute Codesys library files for the device (used for runtime only)
        /// </summary>
        [XmlIgnore]
        public List<CodesysLibraryFile> AbsoluteCodesysLibraryFiles
        {
            get => GetValue<List<CodesysLibraryFile>>();
            set => SetValue(value);
        }

        /// <summary>
        /// The relative Codesys archive files for the device (used for deserialisation only)
        /// </summary>
        public List<CodesysArchiveFile> RelativeCodesysArchiveFiles
        {
            get => GetValue<List<CodesysArchiveFile>>();
            set => SetValue(value);
        }

        /// <summary>
        /// The relative Codesys library files for the device (used for deserialisation only)
        /// </summary>
        public List<CodesysLibraryFile> RelativeCodesysLibraryFiles
        {
            get => GetValue<List<CodesysLibraryFile>>();
            set => SetValue(value);
        }

        /// <summary>
        /// The compiler version of Codesys this SX was built on
        /// </summary>
        public string CoDeSysCompilerVersion { get; set; }

        /// <summary>
        /// Gets the files to be included when saving
        /// </summary>
        public override IEnumerable<string> Files
        {
            // Built lazily on every enumeration. Each relative list must be non-null, because
            // Select on a null list throws. The constructor provides empty lists, but a setter
            // given null would break saving.
            get =>
                base.Files.Concat(
                    RelativeCodesysLibraryFiles.Select(a => a.Path)).Concat(
                        RelativeCodesysArchiveFiles.Select(a => a.Path)).Concat(
                            RelativeDevDescFiles.Select(a => a.Path));
        }

        /// <summary>
        /// Always false, so callers cannot offer editing of Resolution for this device.
        /// </summary>
        public bool IsResolutionEditable { get { return false; } }

        /// <summary>
        /// All six lists start empty rather than null. Files and any code adding entries can then
        /// run on a fresh or partly deserialised instance.
        /// </summary>
        public SoftControlDevice()
        {
            AbsoluteDevDescFiles = new List<DevDescFile>();
            RelativeDevDescFiles = new List<DevDescFile>();
            AbsoluteCodesysArchiveFiles = new List<CodesysArchiveFile>();
            RelativeCodesysArchiveFiles = new List<CodesysArchiveFile>();
            AbsoluteCodesysLibraryFiles = new List<CodesysLibraryFile>();
            RelativeCodesysLibraryFiles = new List<CodesysLibraryFile>();
        }
    }
}

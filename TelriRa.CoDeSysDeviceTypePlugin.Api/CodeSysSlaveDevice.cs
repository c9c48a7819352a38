using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CoDeSysPlugin.Contract;
using System.Xml.Serialization;
using Portal.Api.Contract;
using System.Linq;
using System;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    /// <summary>
    ///     Represents a CODESYS slave device
    /// </summary>
    [System.Serializable]
    public class CodeSysSlaveDevice : ConnectableDevice, ICoDeSysSlave
    {
        /// <summary>
        ///     Default constructor
        /// </summary>
        public CodeSysSlaveDevice()
        {
            // Files projects RelativeDevDescFiles with Select, which throws on a null list, so the
            // constructor gives every new or deserialized instance empty lists.
            RelativeDevDescFiles = new List<DevDescFile>();
            AbsoluteDevDescFiles = new List<DevDescFile>();
            CoDeSysDeviceInfos = new List<CoDeSysDeviceInfo>();
        }

        /// <summary>
        /// This field holds the relative path to the project for the DevDesc files in a list.
        /// </summary>
        public List<DevDescFile> RelativeDevDescFiles
        {
            // Unlike AbsoluteDevDescFiles, this list is not marked XmlIgnore, and only its paths
            // are reported by Files.
            get { return GetValue<List<DevDescFile>>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// This field holds the CodeSysDeviceInfo required for creating the device
        /// </summary>
        public List<CoDeSysDeviceInfo> CoDeSysDeviceInfos { get; set; }

        /// <summary>
        /// Returns a list of files for this IO device (Convert to relative by IProjectProvider implementation)
        /// </summary>
        public override IEnumerable<string> Files => base.Files.Concat(RelativeDevDescFiles.Select(devDescFile => devDescFile.Path));

        /// <summary>
        /// This field holds the absolute path to the project for the DevDesc files in a list.
        /// </summary>
        [XmlIgnore]
        public List<DevDescFile> AbsoluteDevDescFiles
        {
            // Excluded from XML, so after deserialization it keeps the empty list from the
            // constructor until filled again.
            get { return GetValue<List<DevDescFile>>(); }
            set { SetValue(value); }
        }
    }
}

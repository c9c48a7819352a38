/*
 * Describes a connectable controller device that carries a minimum tool version, a project
 * template path and two lists of library files. Both lists start empty, and only the relative list
 * is written when the device is serialized to XML.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using System;
using System.Collections.Generic;

namespace TelriRa.BcsToolsDeviceTypePlugin
{
    [Serializable]
    public class BcsToolsControllerDevice : ConnectableDevice, IBcsToolsDevice
    {
        public BcsToolsControllerDevice()
        {
            RelativeCodesysLibraryFiles = new List<CodesysLibraryFile>();
            AbsoluteCodesysLibraryFiles = new List<CodesysLibraryFile>();
        }

        public string BcsToolsMinimumVersion { get; set; }
        public string ProjectTemplatePath { get; set; }

        /// <summary>
        /// Left out of XML, so this list is not saved and restored. The context provider fills it
        /// by resolving each relative entry to an absolute path.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<CodesysLibraryFile> AbsoluteCodesysLibraryFiles { get => GetValue<List<CodesysLibraryFile>>(); set => SetValue(value); }

        public List<CodesysLibraryFile> RelativeCodesysLibraryFiles { get => GetValue<List<CodesysLibraryFile>>(); set => SetValue(value); }
    }
}

/*
 * Describes a CoDeSys controller device type that keeps its archive and library files in two
 * forms. The relative lists are serialized, while the absolute lists are marked XmlIgnore and are
 * filled at runtime from the relative ones by the context provider. The constructor starts all
 * four lists empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.CoDeSysDeviceTypePlugin.Api;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
    [System.Serializable]
    public class CoDeSysControllerDevice : IODevice, ICoDeSysDevice
    {
        public CoDeSysControllerDevice()
        {
            AbsoluteCodesysArchiveFiles = new List<CodesysArchiveFile>();
            RelativeCodesysLibraryFiles = new List<CodesysLibraryFile>();
            AbsoluteCodesysLibraryFiles = new List<CodesysLibraryFile>();
            RelativeCodesysArchiveFiles = new List<CodesysArchiveFile>();
        }
        
        public string CodesysMinimumVersion { get; set; }
        public string CoDeSysCompilerVersion { get; set; }
        
        /// <summary>
        /// Not written to XML, so after loading this list is empty until the absolute paths are
        /// resolved again.
        /// </summary>
        [XmlIgnore]
        public List<CodesysArchiveFile> AbsoluteCodesysArchiveFiles { get => GetValue<List<CodesysArchiveFile>>(); set => SetValue(value); }
        [XmlIgnore]
        public List<CodesysLibraryFile> AbsoluteCodesysLibraryFiles { get => GetValue<List<CodesysLibraryFile>>(); set => SetValue(value); }

        public List<CodesysArchiveFile> RelativeCodesysArchiveFiles { get => GetValue<List<CodesysArchiveFile>>(); set => SetValue(value); }
        public List<CodesysLibraryFile> RelativeCodesysLibraryFiles { get => GetValue<List<CodesysLibraryFile>>(); set => SetValue(value); }

        /// <summary>
        /// Only relative paths are reported here; the absolute copies are left out.
        /// </summary>
        public override IEnumerable<string> Files => 
            base.Files
                .Concat(RelativeCodesysArchiveFiles.Select(m => m.Path))
                .Concat(RelativeCodesysLibraryFiles.Select(n => n.Path));
    }
}

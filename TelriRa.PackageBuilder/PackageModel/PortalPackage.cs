/*
 * A package model that XmlSerializer can read and write: identity and version fields, the device
 * ids it targets, and the PackagePart objects whose Install and UnInstall do the work.
 */
namespace TelriRa.PackageBuilder.PackageModel {
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using TelriRa.PackageBuilder.Package;

    public class PortalPackage {
        /// <summary>
        /// Id and Version start empty rather than null, both lists start empty, and uninstalling is
        /// allowed unless CanUninstall is later set false.
        /// </summary>
        public PortalPackage() {
            Id = string.Empty;
            Version = string.Empty;
            CloseApplication = false;
            Parts = new List<PackagePart>();
            DeviceIds = new List<string>();
            CanUninstall = true;
        }

        public bool CloseApplication { get; set; }
        public string Id { get; set; }
        public string PimId { get; set; }
        public string PimParentId { get; set; }
        public bool IsSoftware { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// Never written to or read from XML, so it is false after deserialization.
        /// </summary>
        [XmlIgnore]
        public bool RequireSpecificVersion { get; set; }

        public string Name { get; set; }
        private string m_Image;


        public string Image {
            get
            {
                return m_Image;
            }
            set
            {
                m_Image = value;
            }
        }

        /// <summary>
        /// Each id is written as a DeviceId element inside the list.
        /// </summary>
        [XmlArrayItem(Type = typeof(string), ElementName = "DeviceId")]
        public List<string> DeviceIds { get; set; }
        public List<PackagePart> Parts { get; set; }
        public bool CanUninstall { get; set; }
        public string FilePath { get; set; }
        public string MinimumWarpVersion { get; set; }
    }
}

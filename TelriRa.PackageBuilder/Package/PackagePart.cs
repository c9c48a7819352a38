namespace TelriRa.PackageBuilder.Package {
    using System.Xml.Serialization;
    
    /// <summary>
    /// Abstract base class implemented by a part in a package
    /// </summary>
    public abstract class PackagePart
    {
        /// <summary>
        /// Install the package
        /// </summary>
        /// <returns>True if the install succeed, otherwise false</returns>
        public abstract bool Install();
        /// <summary>
        /// Uninstall the package, does nothing by default. Implement unless package doesn't need to be uninstalled
        /// </summary>
        public virtual void UnInstall() {}
        /// <summary>
        /// Not serialized, so it must be set after deserialization and before Install or UnInstall.
        /// </summary>
        [XmlIgnore]
        public string PackageFilesDirectory { get; set; }
    }
}

/*
 * Holds one device definition that is read from and written to XML, with attributes that mark
 * which members are serialized, how they are named in the XML, and which are edited in a property
 * editor and checked by validation rules. Most values are stored through the inherited GetValue
 * and SetValue under the property's own name, while a few are plain auto-properties. Paths come in
 * pairs: a relative form that is serialized and an absolute form, marked XmlIgnore, that
 * DeviceInformationContextProvider fills in after loading. The explicit interface members hand out
 * the same lists under interface types.
 */
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Bom;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalResources;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Menu;
using TelriRa.AutomationPortal.Api.PackageEditor;
using TelriRa.AutomationPortal.Api.PackageEditor.PropertyEditors;
using TelriRa.AutomationPortal.Api.PackageEditor.ValidationRules;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.AutomationPortal.Api.Solutions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TelriRa.AutomationPortal.Api.Devices
{
    [Serializable]
    public class Device : NotifyPropertyChanged, IEditDevice, IReferenceFiles, IHardwareDevice, ISolutionDevice
    {
        /// <summary>
        /// Creates every collection so a new or partly deserialized device has empty lists rather
        /// than null ones; IncludedFiles and the string values other than AbsoluteImageUri are not
        /// set here and start as null.
        /// </summary>
        public Device()
        {
            ExternalTools = new List<IExternalTool>();
            CustomExternalToolDescriptions = new List<CustomExternalToolDescription>();
            ExternalResources = new List<ExternalResource>();
            Solutions = new List<Solution>();
            AbsoluteImageUri = string.Empty;
            BomInfo = new List<BomItem>();
            Properties = new List<Property>();
            Commands = new List<Command>();
            MenuItems = new List<MenuItemInfo>();
            Regions = new List<string>();
            Upgrades = new List<string>();
            RelativeReferencedDirectories = new string[0];
        }

        public bool IsUnique
        {
            get { return GetValue<bool>(nameof(IsUnique)); }
            set { SetValue(value, nameof(IsUnique)); }
        }

        public string DeviceFilePath { get; set; }

        /// <summary>
        /// Built on each read from Name and Version joined by a bar, so Name "Pump" and Version
        /// "1.2" give "Pump|1.2"; two devices with equal name and version get the same Id.
        /// </summary>
        public string Id
        {
            get { return Name + "|" + Version; }
        }

        /// <summary>
        /// Each entry is written as its own DeviceName element inside the Upgrades element.
        /// </summary>
        [XmlArrayItem("DeviceName")]
        public List<string> Upgrades { get; set; }

        /// <summary>
        /// Shown in the editor with a string editor and must pass both the version rule and the
        /// not-empty rule.
        /// </summary>
        [Description("Version:")]
        [DevicePropertyEditor(typeof (StringPropertyEditor))]
        [Validate(typeof (VersionValidationRule))]
        [Validate(typeof (NotEmptyValidationRule))]
        public string Version
        {
            get { return GetValue<string>(nameof(Version)); }
            set { SetValue(value, nameof(Version)); }
        }

        [Description("Name:")]
        [DevicePropertyEditor(typeof (StringPropertyEditor))]
        [Validate(typeof (NotEmptyValidationRule))]
        public string Name
        {
            get { return GetValue<string>(nameof(Name)); }
            set { SetValue(value, nameof(Name)); }
        }

        /// <summary>
        /// Keeps at most the first 8 characters, trims spaces left at the cut, and adds ".." only
        /// when the name was longer than 8, so "Big Pump Station" gives "Big Pump.." and "Mixer"
        /// stays "Mixer"; Name must not be null.
        /// </summary>
        public string ShortName
        {
            get { return Name.Substring(0, Math.Min(Name.Length, 8)).Trim() + (Name.Length > 8 ? ".." : string.Empty); }

        }

        /// <summary>
        /// The store key here is a literal string rather than nameof, so renaming the property does
        /// not rename the key.
        /// </summary>
        public string HardwareId
        {
            get { return GetValue<string>("HardwareId"); }
            set { SetValue(value, "HardwareId"); }
        }

        [Description("Product Catalog Path:")]
        [DevicePropertyEditor(typeof(StringPropertyEditor))]
        [Validate(typeof(NotEmptyValidationRule))]
        public string ProductCatalogPath
        {
            get { return GetValue<string>("ProductCatalogPath"); }
            set { SetValue(value, "ProductCatalogPath"); }
        }

        [Description("Title:")]
        [DevicePropertyEditor(typeof (StringPropertyEditor))]
        public string Title
        {
            get { return GetValue<string>(nameof(Title)); }
            set { SetValue(value, nameof(Title)); }
        }

        [Description("Product Catalog Image:")]
        [DevicePropertyEditor(typeof (ImagePropertyEditor))]
        public string CatalogImageUri
        {
            get { return GetValue<string>(nameof(CatalogImageUri)); }
            set { SetValue(value, nameof(CatalogImageUri)); }
        }

        /// <summary>
        /// Not serialized; it is set at runtime from RelativeImageUri and starts as an empty string
        /// from the constructor.
        /// </summary>
        [XmlIgnore]
        public string AbsoluteImageUri
        {
            get { return GetValue<string>(nameof(AbsoluteImageUri)); }
            set { SetValue(value, nameof(AbsoluteImageUri)); }
        }

        [Description("Device Image:")]
        [DevicePropertyEditor(typeof (ImagePropertyEditor))]
        public string RelativeImageUri
        {
            get { return GetValue<string>(nameof(RelativeImageUri)); }
            set { SetValue(value, nameof(RelativeImageUri)); }
        }

        /// <summary>
        /// A plain auto-property, not stored through SetValue; its absolute counterpart below is
        /// filled only when the resolved file exists.
        /// </summary>
        [Description("Documentation:")]
        [DevicePropertyEditor(typeof(PathPropertyEditor))]
        public string DocumentationPath { get; set; }

        [XmlIgnore]
        public string AbsoluteDocumentationPath { get; set; }

        [Description("Description:")]
        [DevicePropertyEditor(typeof (StringPropertyEditor))]
        public string Description
        {
            get { return GetValue<string>(nameof(Description)); }
            set { SetValue(value, nameof(Description)); }
        }

        /// <summary>
        /// Get-only and created in the constructor, so callers add tools to this list rather than
        /// replace it.
        /// </summary>
        public IList<IExternalTool> ExternalTools { get; }

        public List<CustomExternalToolDescription> CustomExternalToolDescriptions
        {
            get { return GetValue<List<CustomExternalToolDescription>>(nameof(CustomExternalToolDescriptions)); }
            set { SetValue(value, nameof(CustomExternalToolDescriptions)); }
        }

        public List<ExternalResource> ExternalResources
        {
            get { return GetValue<List<ExternalResource>>(nameof(ExternalResources)); }
            set { SetValue(value, nameof(ExternalResources)); }
        }

        public virtual List<Solution> Solutions
        {
            get { return GetValue<List<Solution>>(nameof(Solutions)); }
            set { SetValue(value, nameof(Solutions)); }
        }

        public List<BomItem> BomInfo
        {
            get { return GetValue<List<BomItem>>(nameof(BomInfo)); }
            set { SetValue(value, nameof(BomInfo)); }
        }

        /// <summary>
        /// A list of the different device regions the device belongs to
        /// </summary>
        public List<string> Regions
        {
            get { return GetValue<List<string>>(nameof(Regions)); }
            set { SetValue(value, nameof(Regions)); }
        }

        /// <summary>
        /// These three lists are plain auto-properties and are not stored through GetValue and
        /// SetValue like the other lists.
        /// </summary>
        public List<Property> Properties { get; set; }
        public List<MenuItemInfo> MenuItems { get; set; }
        public List<Command> Commands { get; set; }

        public string RelativeDataTemplateUri
        {
            get { return GetValue<string>(nameof(RelativeDataTemplateUri)); }
            set { SetValue(value, nameof(RelativeDataTemplateUri)); }
        }

        public string RelativeDataTemplateKey
        {
            get { return GetValue<string>(nameof(RelativeDataTemplateKey)); }
            set { SetValue(value, nameof(RelativeDataTemplateKey)); }
        }

        [XmlIgnore]
        public string AbsoluteDataTemplateUri
        {
            get { return GetValue<string>(nameof(AbsoluteDataTemplateUri)); }
            set { SetValue(value, nameof(AbsoluteDataTemplateUri)); }
        }

        /// <summary>
        /// Serialized as one Directory element per entry, and starts as an empty array rather than
        /// null.
        /// </summary>
        [XmlArrayItem(Type = typeof (string), ElementName = "Directory")]
        public string[] RelativeReferencedDirectories
        {
            get { return GetValue<string[]>(nameof(RelativeReferencedDirectories)); }
            set { SetValue(value, nameof(RelativeReferencedDirectories)); }
        }

        public string PortalObjectName { get; set; }

        /// <summary>
        /// Returns a new array of the three resource paths on each read, entries may be null or
        /// empty, and after the context provider has run CatalogImageUri holds an absolute or
        /// default path, so it is reported in that form; this is what
        /// IReferenceFiles.ReferencedFiles returns.
        /// </summary>
        [XmlIgnore]
        public virtual IEnumerable<string> Files
        {
            get
            {
                return new string[]
                           {
                               CatalogImageUri,
                               RelativeImageUri,
                               RelativeDataTemplateUri,
                               
                           };
            }
        }

        /// <summary>
        /// The explicit interface members return the same list instances as the public properties,
        /// so changes through either view show in both.
        /// </summary>
        IEnumerable<IMenuItemInfo> IDevice.MenuItems
        {
            get { return MenuItems; }
        }

        IEnumerable<IExternalResource> IDevice.ExternalResources
        {
            get { return ExternalResources; }
        }

        IEnumerable<ICustomExternalToolDescription> IDevice.CustomExternalToolDescriptions
        {
            get { return CustomExternalToolDescriptions; }
        }

        IEnumerable<ICommand> IDevice.Commands
        {
            get { return Commands; }
        }

        /// <summary>
        /// Properties and BomInfo are exposed to IDevice as List, so callers through the interface
        /// can add or remove entries.
        /// </summary>
        List<Property> IDevice.Properties
        {
            get { return Properties; }
        }

        List<BomItem> IDevice.BomInfo
        {
            get { return BomInfo; }
        }

        IEnumerable<ISolution> ISolutionDevice.Solutions
        {
            get { return Solutions; }
        }

        IEnumerable<string> IReferenceFiles.ReferencedFiles
        {
            get { return Files; }
        }

        /// <summary>
        /// Not created in the constructor, so it stays null until assigned.
        /// </summary>
        public List<string> IncludedFiles { get; set; }
    }
}

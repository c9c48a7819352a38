using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Devices.ExternalResources;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Menu;
using TelriRa.AutomationPortal.Api.Script;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TelriRa.ValriTec.WarpPlugin.Device
{
  /// <summary>
  /// Serializable device description. Most properties go through GetValue/SetValue so that changes
  /// raise notifications. The [XmlIgnore] members are not stored and must be filled in after
  /// loading.
  /// </summary>
  [Serializable]
  public sealed class CloudDevice : NotifyPropertyChanged, IDevice, IReferenceFiles
  {
    /// <summary>
    /// Regions and Commands have private setters, so the lists created here are the only instances
    /// they ever hold. AbsoluteImageUri starts empty rather than unset until it is resolved.
    /// </summary>
    public CloudDevice()
    {
      AbsoluteImageUri = string.Empty;
      Upgrades = new List<string>();
      Regions = new List<string>();
      Commands = new List<ICommand>();
    }

    /// <summary>
    /// This is get-only, so the list created in the constructor is the only instance. Callers
    /// change its contents rather than replacing it.
    /// </summary>
    public List<string> Upgrades
    {
      get;
    }

    /// <summary>
    /// Built from Name and Version, e.g. "Gateway" and "1.2" give "Gateway_1.2". A null part
    /// becomes empty, so a null Name gives "_1.2". It has no setter, so it is derived on every read
    /// and never stored.
    /// </summary>
    public string Id
    {
      get
      {
        return Name + "_" + Version;
      }
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    /// <remarks>
    /// Do not remove setter even if assigned default value.
    /// It is needed for serialization/de-serialization.
    /// </remarks>
    [System.ComponentModel.Description("Name:")]
    public string Name
    {
      get { return GetValue<string>(); }
      set { SetValue(value); }
    }

    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    /// <value>The title.</value>
    [System.ComponentModel.Description("Title:")]
    public string Title
    {
      get { return GetValue<string>(); }
      set { SetValue(value); }
    }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    /// <value>The description.</value>
    [System.ComponentModel.Description("Description:")]
    public string Description
    {
      get { return GetValue<string>(); }

      set { SetValue(value); }
    }

    /// <summary>
    /// Gets or sets the product catalog path.
    /// </summary>
    /// <value>The product catalog path.</value>
    [System.ComponentModel.Description("Product Catalog Path:")]
    public string ProductCatalogPath
    {
      get { return GetValue<string>(); }
      set { SetValue(value); }
    }

    /// <summary>
    /// Gets or sets the image URI used a display package image in the product catalog
    /// </summary>
    /// <value>The Uri to the image.</value>
    [System.ComponentModel.Description("Product Catalog Image:")]
    public string CatalogImageUri
    {
      get { return GetValue<string>(); }
      set { SetValue(value); }
    }

    /// <summary>
    /// Gets or sets the absolute image URI.
    /// </summary>
    /// <value>The absolute image URI.</value>
    [XmlIgnore]
    public string AbsoluteImageUri
    {
      // Filled from RelativeImageUri by CloudDeviceInformationContextProvider after the device is
      // loaded.
      get { return GetValue<string>(); }
      set { SetValue(value); }
    }

    /// <summary>
    /// Gets or sets the absolute documentation path.
    /// </summary>
    /// <value>The absolute documentation path.</value>
    [XmlIgnore]
    public string AbsoluteDocumentationPath { get; set; }

    /// <summary>
    /// Gets or sets the supported regions.
    /// </summary>
    /// <value>The supported regions.</value>
    public List<string> Regions
    {
      // Only the constructor assigns this list, so callers add regions to it instead of replacing
      // it.
      get { return GetValue<List<string>>(); }
      private set { SetValue(value); }
    }

    /// <summary>
    /// Gets or sets the relative paths to additional directories to copy for documentation 
    /// and the device data.
    /// The files located in these folders are referenced in the device documentation and the 
    /// device data. Therefore, the files and directory names must be fixed, while the 
    /// directory names can be chosen freely as long the device documentation and the device 
    /// data are aligned. 
    /// For example, if you want to include the user manual “UserManual.pdf” for the device,
    /// create a folder with some name (e.g. “Documents”) in the device’s folder and insert
    /// “UserManual.pdf” in it. Then, please, write “Documents” in the device documentation to 
    /// make the users aware of how to find the device’s user manual, and reference 
    /// “Documents<sub>.</sub>UserManual.pdf" in the device’s properties.
    /// </summary>
    /// <value>The relative referenced directories.</value>
    [XmlArrayItem(Type = typeof(string), ElementName = "Directory")]
    public string[] RelativeReferencedDirectories
    {
      // This uses a plain field instead of SetValue, so changes raise no notification. It stays
      // null until it is assigned.
      get { return m_RelativeReferencedDirectories; }
      set { m_RelativeReferencedDirectories = value; }
    }

    /// <summary>
    /// Gets or sets the relative image URI.
    /// </summary>
    /// <value>The relative image URI.</value>
    [System.ComponentModel.Description("Device Image:")]
    public string RelativeImageUri
    {
      get { return GetValue<string>(); }
      set { SetValue(value); }
    }

    /// <summary>
    /// Gets or sets the relative data template key.
    /// </summary>
    /// <value>The relative data template key.</value>
    public string RelativeDataTemplateKey
    {
      get { return GetValue<string>(); }
      set { SetValue(value); }
    }

    /// <summary>
    /// Gets or sets the documentation path.
    /// </summary>
    /// <value>The documentation path.</value>
    [System.ComponentModel.Description("Documentation:")]
    public string DocumentationPath { get; set; }

    /// <summary>
    /// Gets or sets the name of the portal object.
    /// </summary>
    /// <value>The name of the portal object.</value>
    public string PortalObjectName { get; set; }

    /// <summary>
    /// Gets or sets the included device files.
    /// </summary>
    /// <value>The included device files.</value>
    public List<string> IncludedFiles { get; set; }

    /// <summary>
    /// Gets the absolute device data template URI.
    /// </summary>
    /// <value>The absolute device data template URI.</value>
    public string AbsoluteDataTemplateUri { get; }

    /// <summary>
    /// Gets the relative device data template URI.
    /// </summary>
    /// <value>The relative device data template URI.</value>
    public string RelativeDataTemplateUri { get; }

    /// <summary>
    /// Gets the properties of the device.
    /// </summary>
    /// <value>The properties.</value>
    public List<Property> Properties { get; }

    /// <summary>
    /// Gets the bill of materials info.
    /// </summary>
    /// <value>The bill of materials info.</value>
    public List<AutomationPortal.Api.Bom.BomItem> BomInfo { get; }

    /// <summary>
    /// Gets or sets the version of the device.
    /// </summary>
    /// <value>The version of the device.</value>
    [System.ComponentModel.Description("Version:")]
    public string Version
    {
      get { return GetValue<string>(); }
      set { SetValue(value); }
    }

    public bool IsUnique
    {
      get { return GetValue<bool>(); }
      set { SetValue(value); }
    }

    /// <summary>
    /// Gets or sets the device file path.
    /// </summary>
    /// <value>The device file path.</value>
    public string DeviceFilePath { get; set; }

    /// <summary>
    /// Gets or sets the menu items.
    /// </summary>
    /// <value>The menu items.</value>
    public List<MenuItemInfo> MenuItems
    {
      get { return GetValue<List<MenuItemInfo>>(); }
      set { SetValue(value); }
    }

    IEnumerable<ICommand> IDevice.Commands
    {
      // The interface exposes the internal Commands list only as a read-only sequence.
      get { return Commands; }
    }

    IEnumerable<IMenuItemInfo> IDevice.MenuItems
    {
      get { return MenuItems; }
    }

    public string ValriTecParametersType
    {
      get { return GetValue<string>(); }
      set { SetValue(value); }
    }

    internal List<ICommand> Commands
    {
      // Internal, so only this assembly sees the mutable list. Outside callers reach it through
      // IDevice.Commands.
      get { return GetValue<List<ICommand>>(); }
      private set { SetValue(value); }
    }

    public IList<IExternalTool> ExternalTools
    {
      get { return m_ExternalTools; }
    }

    IEnumerable<ICustomExternalToolDescription> IDevice.CustomExternalToolDescriptions
    {
      get { return m_CustomExternalToolDescriptions; }
    }

    IEnumerable<IExternalResource> IDevice.ExternalResources
    {
      get { return m_ExternalResources; }
    }

    IEnumerable<string> IReferenceFiles.ReferencedFiles
    {
      get
      {
        // Both entries are returned even when null or empty. Once the context provider has run,
        // CatalogImageUri holds the resolved absolute path, not the relative one.
        return new[] { CatalogImageUri, RelativeImageUri };
      }
    }

    /// <summary>
    /// ExternalTools hands out this list itself, so callers can add tools. The other two
    /// collections are exposed only as IEnumerable.
    /// </summary>
    private readonly IList<IExternalTool> m_ExternalTools = new List<IExternalTool>();
    private readonly IEnumerable<ICustomExternalToolDescription> m_CustomExternalToolDescriptions = new List<ICustomExternalToolDescription>();
    private readonly IEnumerable<IExternalResource> m_ExternalResources = new List<IExternalResource>();
    private string[] m_RelativeReferencedDirectories;
  }
}

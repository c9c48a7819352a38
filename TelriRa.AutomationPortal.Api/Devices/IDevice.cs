using System.Collections.Generic;
using System.ComponentModel;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Bom;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalResources;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Menu;
using TelriRa.AutomationPortal.Api.Script;

namespace TelriRa.AutomationPortal.Api.Devices
{
    /// <summary>
    /// Id is a string here, unlike the Guid Id of portal objects; IPortalObject.DeviceId refers to
    /// it.
    /// </summary>
    public interface IDevice : INotifyPropertyChanged, IReferenceFiles
    {
        // The portal has can have several versions of the same device.
        // IsUnique is a way for the device for example to limit the
        // amount of instances on a page to just 1.
        bool IsUnique { get; set; }

        string DeviceFilePath { get; set; }

        string Id { get; }

        List<string> Upgrades { get; }

        string Version { get; }

        string Name { get; }

        string ProductCatalogPath { get; }

        string CatalogImageUri { get; set; }

        string Title { get; }

        string Description { get; }

        /// <summary>
        /// Relative paths are read-only while their absolute counterparts are settable.
        /// IDeviceResourceService.GetAbsoluteResourcePath turns a relative path into an absolute
        /// one for a given device.
        /// </summary>
        string AbsoluteImageUri { get; set; }

        string RelativeImageUri { get; }

        string RelativeDataTemplateKey { get; }

        string DocumentationPath { get; }

        string AbsoluteDocumentationPath { get; set; }

        List<string> Regions { get; }

        string[] RelativeReferencedDirectories { get; }

        // The script-commands that the device has.
        IEnumerable<ICommand> Commands { get; }

        IEnumerable<IMenuItemInfo> MenuItems { get; }

        /// <summary>
        /// ExternalTools is a mutable list, while the custom tool descriptions are read-only.
        /// </summary>
        IList<IExternalTool> ExternalTools { get; }

        IEnumerable<ICustomExternalToolDescription> CustomExternalToolDescriptions { get; }

        IEnumerable<IExternalResource> ExternalResources { get; }

        string PortalObjectName { get; set; }

        List<string> IncludedFiles { get; set; }

        List<Property> Properties { get; }

        List<BomItem> BomInfo { get; }

        #region WPF

        // Gives a unique string that can be used as a key
        // when getting a style from the device library
        string AbsoluteDataTemplateUri { get; }
        string RelativeDataTemplateUri { get; }

        #endregion
    }
}

/*
 * Fills in a BoX2 device's contextual information when the portal asks for it. It turns the
 * device's relative description file paths into absolute ones, adds a menu item and its matching
 * command for generating a configuration file, and then lets the base class finish the work. The
 * menu item and the command are tied together by one key string, and each is added only if no
 * entry with the same name is already present.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Menu;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.BoX2DeviceTypePlugin.Api;
using TelriRa.BoX2DeviceTypePlugin.Brand.TelriRa;
using TelriRa.BoX2DeviceTypePlugin.Commands;
using TelriRa.BoX2DeviceTypePlugin.JsonConfig;
using TelriRa.Common.Messages;

namespace TelriRa.BoX2DeviceTypePlugin
{
    /// <summary>
    /// <see cref="IDeviceInformationContextProvider"/> implemenation for <see cref="BoX2Device"/>.
    /// </summary>
    [Export(typeof(IDeviceInformationContextProvider))]
    internal class BoX2DeviceInformationContextProvider : DeviceInformationContextProvider
    {
        #region ========= PRIVATE FIELD MEMBERS =========

        /// <summary>
        /// Kept here as well as being passed to the base class, so the override can turn relative
        /// description file paths into absolute ones.
        /// </summary>
        readonly IDeviceResourceService m_DeviceResourceService;
        readonly IBoX2JsonConfigGeneratorService m_BoX2JsonConfigGeneratorService;

        /// <summary>
        /// Used as the menu item's Command and as the command's Name and Trigger, which is how
        /// choosing the menu item reaches the command.
        /// </summary>
        private const string s_GenerateConfigFileContextMenuKey = "BoX2GenerateConfigFile";

        // I'd love to refer to these from a ResourceReferences class, but project contexts don't yet support embedded resources
        private const string s_GenerateConfigFileMenuIconUri = "files/GenerateConfigFileIcon.png";
        /// <summary>
        /// Pack URI into this plugin's own assembly; it is the value GetDefaultCatalogImageUri
        /// returns.
        /// </summary>
        private const string s_CatalogImageUri = "/BoX2DeviceTypePlugin;component/Images/ProductCatalogImage.png";
        #endregion ========= PRIVATE FIELD MEMBERS =========

        #region ========= CONSTRUCTORS =========

        /// <summary>
        /// MEF builds this through this constructor; three of the four services go on to the base
        /// class.
        /// </summary>
        [ImportingConstructor]
        public BoX2DeviceInformationContextProvider(IDeviceResourceService deviceResourceService,
            IResourceDictionaryInjectorService resourceDictionaryInjectorService,
            IMessageService messageService,
            IBoX2JsonConfigGeneratorService boX2JsonConfigGeneratorService) : base(deviceResourceService,
            resourceDictionaryInjectorService,
            messageService)
        {
            m_DeviceResourceService = deviceResourceService;
            m_BoX2JsonConfigGeneratorService = boX2JsonConfigGeneratorService;
        }

        #endregion ========= CONSTRUCTORS =========

        #region ========= IPROJECTTEMPLATEPROVIDER IMPLEMENTATION =========

        /// <inheritdoc />
        public override Type SupportedType => typeof (BoX2Device);

        /// <inheritdoc />
        public override void AddContextualInformation(IDevice device)
        {
            // A direct cast, so a device that is not a BoX2Device throws InvalidCastException;
            // SupportedType declares BoX2Device as the only device type handled.
            var boX2Device = (BoX2Device) device;

            // Each relative entry yields a new absolute entry that keeps its IsRelated flag, so
            // both lists line up one for one.
            foreach (DevDescFile file in boX2Device.RelativeDevDescFiles)
            {
                var devDescFile = new DevDescFile
                {
                    IsRelated = file.IsRelated,
                    Path = m_DeviceResourceService.GetAbsoluteResourcePath(file.Path, device)
                };

                boX2Device.AbsoluteDevDescFiles.Add(devDescFile);
            }

            // The menu item and command are added before the base call runs.
            AddGenerateConfigFileContextMenu(device);

            base.AddContextualInformation(device);
        }

        /// <inheritdoc />
        protected override string GetDefaultCatalogImageUri()
        {
            return s_CatalogImageUri;
        }

        #endregion ========= IPROJECTTEMPLATEPROVIDER IMPLEMENTATION =========

        #region ========= PRIVATE METHODS =========

        /// <summary>
        /// Adds a Generate Configuration File menu.
        /// </summary>
        private void AddGenerateConfigFileContextMenu(IDevice device)
        {
            // Unlike the cast in AddContextualInformation, a device of another type simply gets no
            // menu item here.
            if (!(device is BoX2Device boX2Device))
            {
                return;
            }

            {
                var localizedContextMenuName = PluginBrandTexts.GenerateBoX2ConfigFileContextMenuText;

                // Matches on the localized display text, so an existing item with the same text
                // stops a second one from being added.
                if (boX2Device.MenuItems.All(x => x.Name != localizedContextMenuName))
                {
                    boX2Device.MenuItems.Add(new MenuItemInfo
                    {
                        ImageSource = s_GenerateConfigFileMenuIconUri,
                        Name = localizedContextMenuName,
                        Target = MenuItemTarget.Device,
                        Command = s_GenerateConfigFileContextMenuKey
                    });
                }
            }

            {
                // Matches on the key instead of the display text, so the command is added at most
                // once per device.
                if (boX2Device.Commands.All(x => x.Name != s_GenerateConfigFileContextMenuKey))
                {
                    // The command receives the JSON config generator service that was injected
                    // into this provider.
                    boX2Device.Commands.Add(new BoX2GenerateConfigFileCommand(m_BoX2JsonConfigGeneratorService)
                                            {
                                                Name = s_GenerateConfigFileContextMenuKey,
                                                Trigger = s_GenerateConfigFileContextMenuKey
                                            });
                }
            }
        }
        #endregion ========= PRIVATE METHODS =========
    }
}

/*
 * Supplies the external tool for IxDevice devices. AddExternalTools takes a portal object, builds
 * an IxExternalTool through Provide and appends it to the device's ExternalTools list. The project
 * properties service and user settings arrive once through constructor injection. The API service
 * and the startable service are looked up from the global ServiceLocator on every Provide call, so
 * the locator must be set up before any tool is created.
 */
namespace TelriRa.IxDeviceTypePlugin
{
    using System;
    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Devices;
    using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
    using TelriRa.AutomationPortal.Api.Project;
    using TelriRa.AutomationPortal.Api.UserSettings;
    using TelriRa.IxDeviceTypePlugin.Api;
    using Microsoft.Practices.ServiceLocation;
    using System.ComponentModel.Composition;

    [Export(typeof(IExternalToolProvider))]
    [Export(typeof(IIxExternalToolProvider))]
    internal class IxExternalToolProvider : IIxExternalToolProvider, IExternalToolProvider
    {
        private readonly IProjectPropertiesService projectPropertiesService;
        private readonly IUserSettings userSettings;

        [ImportingConstructor]
        public IxExternalToolProvider(IProjectPropertiesService projectPropertiesService, IUserSettings userSettings)
        {
            this.projectPropertiesService = projectPropertiesService;
            this.userSettings = userSettings;
        }

        public Type SupportedType
        {
            // AddExternalTools casts portalObject.Device to IxDevice, so this type and that cast
            // must stay in step.
            get { return typeof(IxDevice); }
        }

        /// <summary>
        /// Provides the specified buildable.
        /// </summary>
        /// <param name="buildable">The buildable.</param>
        /// <param name="args">The <see cref="IExternalToolArgs" /> instance containing the event data.</param>
        /// <exception cref="System.ArgumentNullException">args cannot be null</exception>
        public IxExternalTool Provide(IIxBuildable buildable, IExternalToolArgs args)
        {
            if (args == null) 
            {
                throw new ArgumentNullException("args cannot be null");
            }

            // Nothing is cached: each Provide call resolves both services again and returns a new
            // IxExternalTool.
            var ix = ServiceLocator.Current.GetInstance<IIxApiService>();
            var startAbleService = ServiceLocator.Current.GetInstance<IIxStartable>();
            return new IxExternalTool(buildable, this.projectPropertiesService, this.userSettings, ix, startAbleService);
        }

        public void AddExternalTools(IPortalObject portalObject, IExternalToolArgs args)
        {
            if (portalObject == null)
            {
                throw new ArgumentNullException("portalObject cannot be null");
            }

            // A null args here is not an error. The method returns without adding a tool, whereas
            // Provide throws when args is null.
            if (args == null)
            {
                return;
            }

            ((IxDevice)portalObject.Device).ExternalTools.Add(this.Provide(portalObject as IIxBuildable, args));
        }
    }
}

/*
 * Gives a BoX2 portal object's device exactly one external tool. Any tools the device already has
 * are removed first. The tool is built from the injected project properties and user settings,
 * plus two services that are looked up from the global service locator on each call.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.BoX2DeviceTypePlugin.Api;
using TelriRa.IxDeviceTypePlugin.Api;
using Microsoft.Practices.ServiceLocation;

namespace TelriRa.BoX2DeviceTypePlugin
{
    /// <summary>
    /// <see cref="IExternalToolProvider"/> implemenation for <see cref="BoX2Device"/>.
    /// </summary>
    [Export(typeof(IExternalToolProvider))]
    internal class BoX2ExternalToolProvider : IExternalToolProvider
    {
        #region ========= PRIVATE FIELD MEMBERS =========

        readonly IProjectPropertiesService m_ProjectPropertiesService;
        readonly IUserSettings             m_UserSettings;

        #endregion ========= PRIVATE FIELD MEMBERS =========

        #region ========= CONSTRUCTORS =========

        [ImportingConstructor]
        public BoX2ExternalToolProvider(IProjectPropertiesService projectPropertiesService, IUserSettings userSettings)
        {
            m_ProjectPropertiesService = projectPropertiesService;
            m_UserSettings = userSettings;
        }

        #endregion ========= CONSTRUCTORS =========

        #region ========= IPROJECTTEMPLATEPROVIDER IMPLEMENTATION =========

        /// <inheritdoc />
        public Type SupportedType => typeof (BoX2Device);

        /// <inheritdoc />
        public void AddExternalTools(IPortalObject? portalObject, IExternalToolArgs? args)
        {
            if (portalObject == null)
            {
                // A null portal object is rejected before its Device is touched.
                throw new ArgumentNullException(nameof(portalObject));
            }

            // Resolved through ServiceLocator.Current on every call rather than injected through
            // the constructor.
            var ixApi = ServiceLocator.Current.GetInstance<IIxApiService>();
            IIxStartable ixStartable = ServiceLocator.Current.GetInstance<IIxStartable>();

            // Clearing before adding leaves the device with just this one tool after each call,
            // however often the method runs.
            portalObject.Device.ExternalTools.Clear();
            // The `as` cast gives null when the portal object does not implement IIxBuildable, and
            // that null is passed to the tool as it is.
            portalObject.Device.ExternalTools.Add(new IxExternalTool(portalObject as IIxBuildable, m_ProjectPropertiesService, m_UserSettings, ixApi, ixStartable));
        }

        #endregion ========= IPROJECTTEMPLATEPROVIDER IMPLEMENTATION =========
    }
}

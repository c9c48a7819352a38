/*
 * Creates the BFIObject portal object for a BFIDevice and names it after the file name, without
 * extension, of a new subproject path from the project properties service. "BFI" stands in when
 * the device has no portal object name. Import is not supported, and a copied object has its
 * generated CoDeSys GUID cleared.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.CoDeSysDeviceTypePlugin.Api;

namespace BFIDeviceTypePlugin
{
    [Export(typeof(IPortalObjectCreatorProvider))]
    class BFIPortalObjectCreatorProvider : IPortalObjectCreatorProvider
    {
        private readonly IProjectPropertiesService m_ProjectPropertiesService;

        [ImportingConstructor]
        public BFIPortalObjectCreatorProvider(IProjectPropertiesService projectPropertiesService)
        {
            m_ProjectPropertiesService = projectPropertiesService;
        }

        public virtual Type SupportedType => typeof(BFIDevice);

        public IPortalObject Create(IDevice device)
        {
            var bfiDevice = (BFIDevice)device;
            // The fallback covers only a null name; an empty string is passed through as is.
            var absPath = m_ProjectPropertiesService.GetRelativeNewSubprojectPath(device.PortalObjectName ??"BFI");

            var obj = CreateNewOject();
            obj.Device = bfiDevice;
            obj.RelativeDataTemplateKey = bfiDevice.RelativeDataTemplateKey;
            obj.Name = System.IO.Path.GetFileNameWithoutExtension(absPath);
            return obj;
        }

        /// <summary>
        /// Virtual so that a derived provider can return its own BFIObject subtype while Create
        /// still fills it in.
        /// </summary>
        protected virtual BFIObject CreateNewOject()
        {
            return new BFIObject();
        }

        public IPortalObject CreateFromImport(IDevice device, string[] projectPaths, bool absolutePath)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Resets the GUID to Guid.Empty so the copy does not share the source's GUID. The cast
        /// throws InvalidCastException for an object that does not implement ICoDeSysMappable.
        /// </summary>
        public  void  OnCopied(IPortalObject portalObject)
        {
            ((ICoDeSysMappable)portalObject).GeneratedCoDeSysGuid = Guid.Empty;
        }
    }
}

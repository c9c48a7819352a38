/*
 * Points the top device of the active application at a local device resolved from an IP address,
 * then starts the login. DeployProject walks up from the active application through its parents to
 * the root object. FindAndSetLocalPlcAddress writes the gateway, address and name into that
 * object's communication settings only when they differ from what is set. TriggerLoginService runs
 * afterwards, so the login sees the updated settings.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysPlugin.Services.Objects;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.OnlineCommands;

namespace TelriRa.CoDeSysPlugin.Services
{
    [Export(typeof(ICodesysLoginService))]
    internal partial class CodesysLoginService : ICodesysLoginService
    {
        private static readonly Guid GuidAddressDeviceHandler = new Guid("E4609750-8D7E-4eff-A0C5-98572176C1AF");
        private static readonly Guid LoginServiceGuid = new Guid("{560CFF22-3AAB-4707-853D-91B6D702C666}");

        private readonly IGatewayService m_GatewayService;
        private readonly ICodesysObjectManager m_CodesysObjectManager;
        
        [ImportingConstructor]
        public CodesysLoginService(IGatewayService gatewayService, ICodesysObjectManager codesysObjectManager)
        {
            m_GatewayService = gatewayService;
            m_CodesysObjectManager = codesysObjectManager;
        }

        public void DeployProject(string ipAddress, bool runApplications)
        {
            // Without a gateway nothing is deployed and no error is raised.
            if (!m_GatewayService.IsGatewayPresent)
            {
                return;
            }

            if (SystemInstances.Engine.Projects.PrimaryProject == null)
            {
                throw new InvalidOperationException("No project opened.");
            }

            var activeApplicationGuid = SystemInstances.Engine.Projects.PrimaryProject.ActiveApplication;
            var projectHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            var applicationMetaObject = SystemInstances.ObjectMgr.GetMetaObjectStub(projectHandle, activeApplicationGuid);
            // The object without a parent ends the walk; its guid is the device whose address is
            // set.
            while (applicationMetaObject.ParentObjectGuid != Guid.Empty)
            {
                applicationMetaObject = SystemInstances.ObjectMgr.GetMetaObjectStub(projectHandle, applicationMetaObject.ParentObjectGuid);
            }

            // Address first, then login, so the login runs against the settings just written.
            FindAndSetLocalPlcAddress(applicationMetaObject.ObjectGuid, ipAddress);
            TriggerLoginService(activeApplicationGuid, runApplications);
        }

        private void FindAndSetLocalPlcAddress(Guid guidDeviceObject, string ipAddress)
        {
            GetDeviceInformationFromIPAddress(ipAddress, out var deviceAddress, out var deviceName);
            // Both an address and a name are required; either one missing aborts before the device
            // object is opened.
            if (deviceAddress == null || string.IsNullOrEmpty(deviceName))
            {
                throw new OnlineManagerException("Local device not found.");
            }

            // Read-only access first, so an already matching configuration leaves the object
            // unmodified.
            var deviceObject = (IDeviceObject) m_CodesysObjectManager.GetToRead(guidDeviceObject).Object;
            // Addresses are compared by their string form, and the settings must also already use
            // this service's gateway.
            if (deviceObject.CommunicationSettings != null &&
                deviceObject.CommunicationSettings.Gateway == m_GatewayService.GatewayGuid &&
                deviceObject.CommunicationSettings.Address    != null &&
                deviceObject.CommunicationSettings.Address.ToString() == deviceAddress.ToString())
            {
                return;
            }
            
            IMetaObject metaObject = null;
            try 
            {
                metaObject = m_CodesysObjectManager.GetToModify(guidDeviceObject);
                deviceObject = (IDeviceObject)metaObject.Object;
                deviceObject.CommunicationSettings.Gateway = m_GatewayService.GatewayGuid;
                deviceObject.CommunicationSettings.Address = deviceAddress;
                // The display name is set only when the settings implement
                // ICommunicationSettings2; otherwise only gateway and address change.
                if (deviceObject.CommunicationSettings is ICommunicationSettings2 advancedCommunicationSettings)
                {
                    advancedCommunicationSettings.Name = deviceName;
                }

                m_CodesysObjectManager.Commit(metaObject);
            }
            catch
            {
                // An object still open for modification is committed before rethrowing so it does
                // not stay in that state; the original exception still reaches the caller.
                if (metaObject is { IsToModify: true })
                {
                    m_CodesysObjectManager.Commit(metaObject);
                }

                throw;
            }
        }
    }
}

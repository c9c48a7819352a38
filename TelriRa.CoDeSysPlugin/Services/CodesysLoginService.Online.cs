/*
 * Logs the primary project's active application out and in through the CODESYS login service, and
 * finds a device by IP address by scanning the gateway. The scan's callbacks record the matching
 * device and set a wait event. The calling thread blocks on that event until the scan ends or
 * times out, and the gateway is disconnected afterwards.
 */
using System;
using System.Threading;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.OnlineCommands;

namespace TelriRa.CoDeSysPlugin.Services
{
    internal partial class CodesysLoginService
    {
        private static readonly TimeSpan ScanTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// CreateInstance is called again on each access, so no instance is kept between calls.
        /// </summary>
        private static ILoginService LoginService => ComponentManager.Singleton.CreateInstance<ILoginService>(LoginServiceGuid);

        public void Logout()
        {
            var project = SystemInstances.Engine.Projects.PrimaryProject;
            // With no primary project open, logout does nothing.
            if (project != null)
            {
                LoginService.Logout(project.ActiveApplication);
            }
        }

        /// <summary>
        /// Scans the gateway for the device whose address is <paramref name="ipAddress"/>.
        /// </summary>
        private void GetDeviceInformationFromIPAddress(string ipAddress, out object deviceAddress, out string deviceName)
        {
            object address = null;
            string name = null;
            IAsyncResult scan = null;
            var scanCompleted = new ManualResetEvent(false);
            m_GatewayService.Connect();
            m_GatewayService.BeginEnumDevices(
                (target, _) =>
                {
                    // The address's text must equal the given string exactly, and when several
                    // devices match, the last one reported wins.
                    if (target.Address?.ToString() == ipAddress)
                    {
                        address = target.Address;
                        name = target.Name;
                    }
                },
                result =>
                {
                    scan = result;
                    scanCompleted.Set();
                },
                null);
            try
            {
                // On timeout EndEnumDevices is skipped and the outputs hold whatever matched so
                // far, possibly null.
                if (scanCompleted.WaitOne(ScanTimeout))
                {
                    m_GatewayService.EndEnumDevices(scan);
                }
            }
            finally
            {
                // Runs even when ending the scan throws.
                m_GatewayService.Disconnect();
            }
            deviceAddress = address;
            deviceName = name;
        }

        private void TriggerLoginService(Guid applicationGuid, bool runApplications)
        {
            LoginService.Login(applicationGuid, runApplications);
        }
    }
}

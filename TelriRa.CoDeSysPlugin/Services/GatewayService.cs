/*
 * Gives the plugin one TCP/IP gateway and forwards connect, disconnect and device enumeration to
 * it. The gateway is one found among the online manager's gateways or one added on first use. The
 * Gateway property resolves it lazily and keeps it for the life of this instance.
 */
using System;
using System.ComponentModel.Composition;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Online;
using log4net;
using System.Linq;

namespace TelriRa.CoDeSysPlugin.Services
{
    [Export(typeof(IGatewayService))]
    public class GatewayService : IGatewayService
    {
        private const string TcpIpDriverName = "TCP/IP";

        private IGateway m_Gateway;

        /// <summary>
        /// Reading this resolves the gateway and so may add one to the online manager.
        /// </summary>
        public bool IsGatewayPresent => Gateway != null;

        public Guid GatewayGuid => Gateway.GatewayGuid;

        private IGateway Gateway
        {
            get
            {
                if (m_Gateway == null)
                {
                    // An existing gateway using the TCP/IP driver is reused before any new one is
                    // added.
                    var existingGateway = SystemInstances.OnlineMgr.GetGateways().FirstOrDefault(gateway => gateway.Driver != null && gateway.Driver.Name == TcpIpDriverName);
                    if (existingGateway == null)
                    {
                        // First throws when no TCP/IP driver is available; a new gateway gets a
                        // fresh guid and the parameters the driver creates.
                        var tcpIpDriver = SystemInstances.OnlineMgr.GetGatewayDrivers().First(d => d.Name == TcpIpDriverName);
                        m_Gateway = SystemInstances.OnlineMgr.AddGateway("WelderaGateway", Guid.NewGuid(), tcpIpDriver.DriverGuid, tcpIpDriver.CreateParams());
                    }
                    else
                    {
                        m_Gateway = existingGateway;
                    }
                }

                return m_Gateway;
            }
        }

        /// <summary>
        /// Asynchronous pattern: the IAsyncResult given to scanComplete is passed to EndEnumDevices
        /// to finish the scan.
        /// </summary>
        public void BeginEnumDevices(EnumDevicesCallback deviceCallback, AsyncCallback scanComplete, object state)
        {
            Gateway.BeginEnumDevices(deviceCallback, scanComplete, state);
        }

        public void Connect()
        {
            Gateway.Connect();
        }

        public void Disconnect()
        {
            Gateway.Disconnect();
        }

        public void EndEnumDevices(IAsyncResult asyncResult)
        {
            Gateway.EndEnumDevices(asyncResult);
        }
    }
}

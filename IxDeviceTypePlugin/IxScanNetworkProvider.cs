/*
 * Discovers iX terminals on the network over UDP for the portal's network scan. A lazily created
 * UDP client sends a request for connected terminals. Replies arrive later through its
 * ConnectedTerminalReply event, where they are parsed, filtered by MAC address length, added to
 * Devices and announced with a device-added notification.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.IxDeviceTypePlugin.Transfer.Transfer.SocketClient;
using TelriRa.IxDeviceTypePlugin.Transfer.Wizards;
using CommunicationServer.Protocols.Interfaces.Events;

namespace TelriRa.IxDeviceTypePlugin
{
    [Export(typeof(IScanNetworkProvider))]
    internal class IxScanNetworkProvider : ScanNetworkProviderBase
    {
        private const string TargetMacAddress = "AB-CD-EF-GH-IJ-KL";

        private IUdpClientService _udpClient;

        /// <summary>
        /// Created, opened and subscribed on first access only, so the reply handler is attached
        /// once; Start and Stop afterwards just reopen and close the same client.
        /// </summary>
        private IUdpClientService UdpClient
        {
            get
            {
                if (_udpClient == null)
                {
                    _udpClient = new UdpSocketClient(true);
                    _udpClient.Open();
                    _udpClient.ConnectedTerminalReply += UdpClient_ConnectedTerminalReply;
                }

                return _udpClient;
            }
        }

        public override void Start()
        {
            UdpClient.Open();
        }

        public override void Stop()
        {
            UdpClient.Close();
        }

        public override void DoScan()
        {
            // Clearing first drops the results of the previous scan. Completion is signalled right
            // after the request is sent, and devices found by replies are added later by the event
            // handler.
            Devices.Clear();
            UdpClient.RequestConnectedTerminals();
            FireScanCompleted();
        }

        private void UdpClient_ConnectedTerminalReply(object sender, EventArgs e)
        {
            var terminalAppearanceInfo = ProjectTransfer.UdpReplyParser.Parse((ObjectEventArgs) e);

            // Replies the parser cannot turn into a terminal description are ignored.
            if (terminalAppearanceInfo == null)
            {
                return;
            }

            if (IsTargetDeviceReply(terminalAppearanceInfo))
            {
                Devices.Add(terminalAppearanceInfo);
                FireDeviceAdded(terminalAppearanceInfo);
            }
        }

        private bool IsTargetDeviceReply(IScannedNetworkDevice terminalAppearanceInfo)
        {
            // Accepts a reply when its MAC address string has as many characters as the constant,
            // which is 17 characters written as six dash-separated pairs.
            return terminalAppearanceInfo.MacAddress.Length == TargetMacAddress.Length;
        }

        // ReSharper disable UnusedMember.Local
        private void TriggerDummyScan()
        {
            var newDevice = new TerminalAppearanceInfo
            {
                IpAddress = "192.168.0.7",
                TerminalType = "iX1204"
            };

            FireDeviceAdded(newDevice);
        }
    }
}

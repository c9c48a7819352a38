/*
 * Opens VNC remote desktops as documents in the browser-window region and keeps one window per
 * address in a dictionary. Open builds the window, adds and activates it, and titles the main
 * view's last active dock document. When an address is given, Open records the window and watches
 * the region's views, so that removing the window drops the address again. A request for an
 * address that already has a window only activates it. SelectActiveIpAddress picks one of several
 * addresses with a reachability test, by default an ICMP ping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net.NetworkInformation;
using TelriRa.AutomationPortal.Main.Private.Views;
using TelriRa.AutomationPortal.Main.Private.Views.DockingWindows;
using TelriRa.Common.Enumerations;
using Microsoft.Practices.Prism.Regions;

namespace TelriRa.AutomationPortal.RemoteControl.Vnc
{
    /// <summary>
    /// Opens remote desktops (VNC) in document windows of the main dock site: one window per address; opening an address
    /// that is connected already activates its window.
    /// </summary>
    [Export(typeof(IVncService))]
    internal class VncService : IVncService
    {
        /// <summary>
        /// 5900 is the usual VNC server port.
        /// </summary>
        internal const int DefaultPort = 5900;
        /// <summary>
        /// In milliseconds, passed to Ping.Send.
        /// </summary>
        private const int PingTimeout = 1000;

        private readonly IRegionManager regionManager;
        private readonly Func<string, bool> isReachable;
        /// <summary>
        /// Maps an address to its open window. A null value marks an address registered without a
        /// window, which still leads to a new window.
        /// </summary>
        private readonly Dictionary<string, object> connections = new Dictionary<string, object>();

        [ImportingConstructor]
        public VncService(IRegionManager regionManager)
            : this(regionManager, Ping)
        {
        }

        /// <summary>
        /// Takes the reachability test as a parameter; the importing constructor passes Ping.
        /// </summary>
        internal VncService(IRegionManager regionManager, Func<string, bool> isReachable)
        {
            this.regionManager = regionManager;
            this.isReachable = isReachable;
        }

        public void OpenVncInDocumentWindow()
        {
            Open(null, DefaultPort);
        }

        public void OpenVncInDocumentWindow(string ipAddress)
        {
            OpenVncInDocumentWindow(ipAddress, DefaultPort);
        }

        public void OpenVncInDocumentWindow(string ipAddress, int port)
        {
            // A blank address opens a window with no host, which is never tracked or connected.
            if (string.IsNullOrWhiteSpace(ipAddress))
            {
                Open(null, port);
            }
            else if (connections.TryGetValue(ipAddress, out object window) && window != null)
            {
                Documents.Activate(window);
            }
            else
            {
                Open(ipAddress, port);
            }
        }

        public void OpenVncInDocumentWindowFromActiveIpAddress(string[] ipAddresses)
        {
            // With no usable address the choice is null, so a blank window opens.
            OpenVncInDocumentWindow(SelectActiveIpAddress(ipAddresses));
        }

        public void RegisterConnection(string ipAddress)
        {
            if (!connections.ContainsKey(ipAddress))
            {
                connections.Add(ipAddress, null);
            }
        }

        public void UnregisterConnection(string ipAddress)
        {
            connections.Remove(ipAddress);
        }

        /// <summary>
        /// The first address that answers a ping; else the first address given; null when none is given.
        /// </summary>
        internal string SelectActiveIpAddress(IEnumerable<string> ipAddresses)
        {
            var candidates = (ipAddresses ?? Enumerable.Empty<string>()).Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
            return candidates.FirstOrDefault(isReachable) ?? candidates.FirstOrDefault();
        }

        private IRegion Documents => regionManager.Regions[FlatRegion.BrowserWindow];

        private void Open(string ipAddress, int port)
        {
            var window = new VncWindow { HostIpAddress = ipAddress, VncPortNr = port };
            window.m_RemoteDesktopWpf.GetPassword = PasswordDialogWpf.GetPassword;

            IRegion documents = Documents;
            documents.Add(window);
            documents.Activate(window);
            // The title goes to whatever the dock site reports as last active after the Activate
            // above; with a null address it is just "VNC ".
            if (regionManager.Regions[FlatRegion.MainWindow].Views.FirstOrDefault() is MainView main && main.m_DockSite.LastActiveDocument != null)
            {
                main.m_DockSite.LastActiveDocument.Title = "VNC " + ipAddress;
            }

            if (ipAddress == null)
            {
                return;
            }

            RegisterConnection(ipAddress);
            // Overwrites the null entry that RegisterConnection may have left.
            connections[ipAddress] = window;
            // Each opened window adds its own handler, which unregisters the address when that
            // window leaves the region.
            documents.Views.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null && e.OldItems.Contains(window))
                {
                    UnregisterConnection(ipAddress);
                }
            };
            // Only windows with an address reach this point, so host-less windows are never set to
            // connect.
            window.Connect = true;
        }

        private static bool Ping(string ipAddress)
        {
            try
            {
                using (var ping = new Ping())
                {
                    // Any status other than Success counts as unreachable, and a PingException
                    // gives false instead of propagating.
                    return ping.Send(ipAddress, PingTimeout).Status == IPStatus.Success;
                }
            }
            catch (PingException)
            {
                return false;
            }
        }
    }
}

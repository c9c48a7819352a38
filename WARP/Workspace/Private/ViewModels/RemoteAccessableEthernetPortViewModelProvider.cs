/*
 * Declares a factory that wraps an Ethernet port in a view model exposing its IP address and a
 * command to start remote access.
 */
using TelriRa.AutomationPortal.Api.Connection;
using System;
using System.Windows.Input;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    internal interface IRemoteAccessableEthernetPortViewModelProvider
    {
        /// <summary>
        /// The caller supplies the remote-access action together with the port.
        /// </summary>
        IRemoteAccessableEthernetPortViewModel Provide(EthernetPort ethernetPort, Action startRemoteAccess);
    }

    internal interface IRemoteAccessableEthernetPortViewModel
    {
        /// <summary>
        /// IP Address
        /// </summary>
        string IPAddress { get; }

        /// <summary>
        /// Start Remote Access
        /// </summary>
        ICommand StartRemoteAccessCommand { get; }
    }
}

/*
 * Wraps an EthernetPort for display, exposing its IP address and a command that runs a
 * caller-supplied action to start remote access, and exports a MEF provider that builds these view
 * models. The provider passes both arguments straight through, and the command is created once in
 * the constructor and returned on every read.
 */
using TelriRa.AutomationPortal.Api.Connection;
using Cinch;
using Microsoft.Practices.Prism.Commands;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;


namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    internal class RemoteAccessableEthernetPortViewModel : ViewModelBase, IRemoteAccessableEthernetPortViewModel
    {
        private readonly EthernetPort _ethernetPort;
        private readonly Action startRemoteAccessAction;
        private readonly ICommand startRemoteAccessCommand;
        public RemoteAccessableEthernetPortViewModel(EthernetPort ethernetPort, Action startRemoteAccess)
        {
            _ethernetPort = ethernetPort;
            startRemoteAccessAction = startRemoteAccess;
            // No can-execute predicate is supplied, so the command's availability does not depend
            // on port state.
            startRemoteAccessCommand = new DelegateCommand(startRemoteAccessAction);
        }
        public string IPAddress
        {
            // Read from the port on each access; this class raises no change notification for it.
            get { return _ethernetPort.IPAddress; }
        }
        public ICommand StartRemoteAccessCommand
        {
            get { return startRemoteAccessCommand; }
        }
    }

    [Export(typeof(IRemoteAccessableEthernetPortViewModelProvider))]
    internal class RemoteAccessableEthernetPortViewModelProvider : IRemoteAccessableEthernetPortViewModelProvider
    {
        public IRemoteAccessableEthernetPortViewModel Provide(EthernetPort ethernetPort, Action startRemoteAccess)
        {
            return new RemoteAccessableEthernetPortViewModel(ethernetPort, startRemoteAccess);
        }
    }
}

/*
 * Presents a device's communication ports as an editor part: it wraps the device's ports in a
 * PortsViewModel, offers two commands that append a new Ethernet or serial port to that list, and
 * re-raises the list's Changed event as its own.
 */
using System;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.DeviceEditor;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
  internal class PortsDeviceEditorPartViewModel : DeviceEditorPartViewModelBase
  {
    public override event EventHandler Changed;

    public PortsDeviceEditorPartViewModel(IEditDevice device, int sortIndex)
      : base(device, sortIndex)
    {
      // The cast yields null when the device is not an IConnectableDevice.
      this.Ports = new PortsViewModel(device as IConnectableDevice);
      CreateEthernetPortCommand = new DelegateCommand(CreateEthernetPortCommandAction);
      CreateSerialPortCommand = new DelegateCommand(CreateSerialPortCommandAction);
      this.Ports.Changed += this.FireChanged;
    }
    
    #region Properties
    public PortsViewModel Ports
    {
      get;
      private set;
    }
    
    public ICommand CreateSerialPortCommand { get; set; }

    public ICommand CreateEthernetPortCommand { get; set; }

    private void CreateEthernetPortCommandAction()
    {
      this.Ports.Items.Add(new EthernetPort());
    }

    private void CreateSerialPortCommandAction()
    {
      this.Ports.Items.Add(new SerialPort());
    }

    /// <summary>
    /// Re-raises with this part as sender rather than the list, so listeners such as the edited
    /// device see the part; with no handler attached nothing is raised.
    /// </summary>
    private void FireChanged(object sender, EventArgs e)
    {
      if (this.Changed != null)
      {
        this.Changed(this, e);
      }
    }

    #endregion
  }
}

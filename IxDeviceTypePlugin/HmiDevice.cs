/*
 * Declares a serializable device type that takes all its behaviour from ConnectableDevice and only
 * adds the IHmiDevice interface.
 */
using System;

using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.IxDeviceTypePlugin
{
  [Serializable]
  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Needs to be refactored.")]
  public class HmiDevice : ConnectableDevice, IHmiDevice
  {
    /// <summary>
    /// The parameterless constructor only forwards to the base constructor.
    /// </summary>
    public HmiDevice() : base() { }
  }
}

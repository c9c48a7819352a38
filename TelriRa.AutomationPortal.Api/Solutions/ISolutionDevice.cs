/*
 * Combines the device, property-change notification and reference-file contracts, and adds the
 * sequence of solutions tied to the device.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.Api.Solutions
{
    public interface ISolutionDevice : IDevice, INotifyPropertyChanged, IReferenceFiles
    {
        IEnumerable<ISolution> Solutions { get; }
    }
}

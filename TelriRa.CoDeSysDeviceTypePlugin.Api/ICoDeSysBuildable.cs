/*
 * Adds change notification to IBuildable, along with a settable flag for requiring a CoDeSys
 * build, a device and a file path.
 */
using TelriRa.AutomationPortal.Api.Builder;
using System.ComponentModel;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    public interface ICoDeSysBuildable : IBuildable, INotifyPropertyChanged
    {
        bool IsCodesysBuildRequired { get; set; }

        ICoDeSysDevice Device { get; }

        string FilePath { get; }
    }
}

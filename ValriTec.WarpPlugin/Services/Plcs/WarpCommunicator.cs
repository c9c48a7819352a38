/*
 * Defines a PLC communicator built on PlcCommunicatorBase that receives a ConfigurationsCreator
 * when it is constructed and keeps it in a field.
 */
using ValriTec.WarpPlugin.Core.Api.Services.Communications;
using ValriTec.WarpPlugin.Options;
using ValriTec.WarpPlugin.PVM.PE.AreaMaps;
using ValriTec.WarpPlugin.Services.Configurations.Communications;
using CommonSystemServices.Communications.Configurations;
using CommonSystemServices.Plcs.Definitions;
using CommonSystemServices.Services;
using System.Threading.Tasks;
using ta = ValriTec.WarpPlugin.Api.Constants.TagAddresses;
namespace ValriTec.WarpPlugin.Services.Plcs;


public partial class WarpCommunicator : PlcCommunicatorBase, IWarpCommunicator
{
    ConfigurationsCreator _configurationsCreator = null;

    /// <summary>
    /// Stores the given creator as is; no null check is made here.
    /// </summary>
    public WarpCommunicator(
        ConfigurationsCreator configurationsCreator)
    {
        _configurationsCreator = configurationsCreator;        
    }

    /// <summary>
    /// Virtual so a derived communicator can override it; with an empty body it completes
    /// synchronously and returns a finished task.
    /// </summary>
    public virtual async Task Start(bool shouldLoop = false)
    {
    }
}

// The types and namespaces that the PLC fragments (WarpCommunicator, IPlcCommunicator) name; nothing uses them.
namespace CommonSystemServices.Communications.Configurations { }

namespace CommonSystemServices.Plcs.Definitions { }

namespace CommonSystemServices.Services
{
    /// <summary>
    /// These types are declared without members, so deriving from or implementing them adds nothing
    /// to satisfy.
    /// </summary>
    public abstract class PlcCommunicatorBase
    {
    }
}

namespace ValriTec.WarpPlugin.Core.Api.Services.Communications
{
    public interface IWarpCommunicator
    {
    }
}

namespace ValriTec.WarpPlugin.Services.Configurations.Communications
{
    public class ConfigurationsCreator
    {
    }
}

namespace ValriTec.WarpPlugin.Options { }

namespace ValriTec.WarpPlugin.Api.Constants.TagAddresses { }

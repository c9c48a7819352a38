/*
 * Declares how a PLC communicator is started and how it asynchronously writes one bit of a data
 * block.
 */
using CommonSystemServices.Plcs.Definitions;
using System.Threading.Tasks;

namespace ValriTec.WarpPlugin.Core.Api.Services.Communications;

public interface IPlcCommunicator
{
    Task Start(bool shouldLoop = false);

    Task<bool> WriteDataBlockBitAsync(ushort db, int dbOfffset, byte bitOffset, bool value);
}

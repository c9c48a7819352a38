/*
 * Asynchronously reports whether a connection is possible for a connection object, paired with an
 * error message.
 */
using TelriRa.AutomationPortal.Api.Connection;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.Connection
{
    public interface ICloudConnectionValidator
    {
        Task<(bool ConnectionIsPossible, string ErrorMessage)> ValidateAsync(IConnectionObject connection);
    }
}

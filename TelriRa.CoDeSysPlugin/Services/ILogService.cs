/*
 * Contract for showing a message to the user at a log level, Information by default, and for
 * exposing the portal application service callback.
 */
using System.ComponentModel.Composition;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.Objects;
using Portal.Api.Contract;
using TelriRa.CoDeSysPlugin.Contract;

namespace TelriRa.CoDeSysPlugin.Services
{
    public interface ILogService
    {
        void LogUser(string message, LogLevel logLevel = LogLevel.Information);
        IPortalApplicationServiceCallback PortalApplicationServiceCallback { get; }
    }

}

/*
 * Contract to log out, and to deploy the project to an IP address, optionally running its
 * applications.
 */
using System.ComponentModel.Composition;
using _3S.CoDeSys.Core.Online;

namespace TelriRa.CoDeSysPlugin.Services
{
    public interface ICodesysLoginService
    {
        void Logout();
        void DeployProject(string ipAddress, bool runApplications);
    }

}

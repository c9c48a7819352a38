/*
 * Opens a WCF named-pipe endpoint for IPortalApplicationService inside the running process, with
 * PortalApplicationService instances built from the MEF container held by ComposedServiceHosts.
 * CreateServiceHost chooses one of two setup paths from the entry assembly's file name. Both paths
 * derive the pipe name from the process name and id, so each process gets its own address, and
 * both use the same unlimited-size binding. The container must already be set through
 * ComposedServiceHosts before either path runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using TelriRa.CoDeSysPlugin.Composition;
using TelriRa.CoDeSysPlugin.Contract;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin
{
    /// <summary>
    /// Communication channel plugin manager responsible for service hosts.
    /// </summary>
    public static class PluginServiceHost
    {
        /// <summary>
        /// Create a service host for the Portal communication channel plugin.
        /// </summary>
        public static void CreateServiceHost()
        {
            if (IsBcsToolsExe())
            {
                CreateBcsToolsServiceHost();
            }
            else
            {
                CreateCoDeSysServiceHost();
            }
        }

        /// <summary>
        /// Checks whether the process is not CODESYS
        /// </summary>
        /// <returns>true if not codesys</returns>
        public static bool IsBcsToolsExe()
        {
            // The file name is upper-cased before the Contains check, so the match ignores case:
            // an entry file named mt8500x.exe becomes MT8500X and takes the first path.
            return Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location).ToUpper().Contains("MT8500");
        }

        private static void CreateCoDeSysServiceHost()
        {
            try
            {
                var currentProcess = Process.GetCurrentProcess();
               
                // Using both process name and id keeps two running instances of the same program
                // from colliding on one pipe address.
                var pipeName = PipeNames.GetPortalPipeName(currentProcess.ProcessName, currentProcess.Id);

                var serviceHost = new ComposedServiceHost(
                    typeof(PortalApplicationService),
                    ComposedServiceHosts.CompositionContainer,
                    new[] { new Uri($"net.pipe://localhost/{pipeName}") });

                // All three limits are int.MaxValue, so large messages are not rejected by the
                // binding's default size limits.
                serviceHost.AddServiceEndpoint(typeof(IPortalApplicationService), new NetNamedPipeBinding
                {
                    MaxBufferPoolSize = 2147483647,
                    MaxBufferSize = 2147483647,
                    MaxReceivedMessageSize = 2147483647
                }, pipeName);

                serviceHost.Open();
            }
            catch (System.Exception ex)
            {
                // A failure while building or opening the host is only written to the console and
                // swallowed, so the caller continues without a pipe; CreateBcsToolsServiceHost has
                // no such catch and passes exceptions to its caller.
                Console.WriteLine(ex);
            }
         
        }

        /// <summary>
        /// Creates a service host for the connection to the security toolbox
        /// </summary>
        public static void CreateBcsToolsServiceHost()
        {
            var currentProcess = Process.GetCurrentProcess();

            var pipeName = PipeNames.GetPortalPipeName(currentProcess.ProcessName, currentProcess.Id);

            var serviceHost = new ComposedServiceHost(
                typeof(PortalApplicationService),
                ComposedServiceHosts.CompositionContainer,
                new[] { new Uri($"net.pipe://localhost/{pipeName}") });

            serviceHost.AddServiceEndpoint(typeof(IPortalApplicationService), new NetNamedPipeBinding
            {
                MaxBufferPoolSize = 2147483647,
                MaxBufferSize = 2147483647,
                MaxReceivedMessageSize = 2147483647
            }, pipeName);

            serviceHost.Open();
        }
    }
}

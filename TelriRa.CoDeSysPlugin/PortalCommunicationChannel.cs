/*
 * Loaded by CODESYS as an IPortalCoDeSysPlugin, it sets up the MEF container, logs exceptions of
 * the whole AppDomain and opens the Portal pipe through PluginServiceHost once the engine is
 * ready. If the engine system instance already exists it attaches at once; otherwise it listens
 * for SystemInstanceCreated until the engine appears. After attaching, the pipe is created when
 * the UI is ready or, on engines that implement IEngine7, when the console is ready. Once all
 * system instances exist, it also hooks project switches so that version compatibility updates
 * keep device and PLC firmware.
 */
using static _3S.CoDeSys.Core.SystemInstances;
using TelriRa.CoDeSysPlugin.Composition;
using CoDeSysPlugin.Interface;
using System;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.VersionCompatibilityManager;
using TelriRa.CoDeSysPlugin.Contract;
using log4net;

namespace TelriRa.CoDeSysPlugin
{
    /// <summary>
    /// Portal plugin class CoDeSys, it is loaded on start up
    /// </summary>
    [TypeGuid("{C896357D-D25D-415F-A3CB-5614EF54E891}")]
    [SystemInterface("CoDeSysPlugin.Interface.IPortalCoDeSysPlugin")]
    public class PortalCommunicationChannel : IPortalCoDeSysPlugin
    {
        /// <summary>
        /// Logger
        /// </summary>
        private static readonly ILog m_Log = LogManager.GetLogger(typeof(PortalCommunicationChannel));

        /// <summary>
        /// Static and shared by all instances; OnConsoleReady blocks on it until it is signalled.
        /// </summary>
        private static volatile ManualResetEvent eternity = new ManualResetEvent(false);
        private readonly CoDeSysCloser m_CoDeSysCloser = new CoDeSysCloser();

        /// <summary>
        /// Constructor
        /// </summary>
        public PortalCommunicationChannel()
        {
            m_Log.Debug("PortalCommunicationChannel created");
            // Both handlers only log, and they are attached to the current AppDomain, so they also
            // see exceptions raised by any other code in the process, not just this plugin.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;
            // Must run before any service host is created, since ComposedServiceHost takes its
            // container from ComposedServiceHosts.
            InitializeContainer();

            if (ComponentManager.Singleton.InstanceFactory.IsSystemInstanceAvailable(typeof(IEngine).FullName))
            {
                AttachToEngine();
            }
            else
            {
                // Subscribed only when the engine is not yet available; OnSystemInstanceCreated
                // removes itself after a successful attach, so AttachToEngine runs once on this
                // path.
                ComponentManager.Singleton.InstanceFactory.SystemInstanceCreated += OnSystemInstanceCreated;
            }

            m_CoDeSysCloser.Start();
            ComponentManager.Singleton.AllSystemInstancesCreated += OnAllSystemInstancesCreated;
        }

        /// <summary>
        /// Implemented method
        /// </summary>
        public void Test()
        {
        }

        private void OnAllSystemInstancesCreated(object sender, EventArgs e)
        {
            // Engine is the static SystemInstances.Engine imported at the top; the subscription is
            // made here, after all system instances have been created, rather than in the
            // constructor.
            Engine.Projects.PrimaryProjectSwitched += OnPrimaryProjectSwitched;
        }

        private void OnPrimaryProjectSwitched(IProject? oldProject, IProject? newProject)
        {
            if (newProject is not null)
            {
                IVersionCompatibilityManager2 versionCompatibilityManager = ComponentManager.Singleton.InstanceFactory.GetSystemInstance<IVersionCompatibilityManager2>();
                // If no compatibility manager instance is available, the project switch passes
                // without changing any flags.
                if (versionCompatibilityManager is not null)
                {
                    // This suppresses the firmware update after compatibility update
                    versionCompatibilityManager.SetVersionUpdateFlags(VersionUpdateFlags.KeepDeviceFirmware| VersionUpdateFlags.KeepPlcFirmware);
                }
            }
        }

        private void CurrentDomain_FirstChanceException(object? sender, FirstChanceExceptionEventArgs e)
        {
            // FirstChanceException fires for every thrown exception, including ones caught later,
            // so this also logs handled exceptions as warnings.
            m_Log.Warn("First chance exception in plugin", e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            m_Log.Error("Unhandled exception in plugin", e.ExceptionObject as Exception);
        }

        private void OnSystemInstanceCreated(object sender, EventArgs e)
        {
            if (ComponentManager.Singleton.InstanceFactory.IsSystemInstanceAvailable(typeof(IEngine).FullName))
            {
                AttachToEngine();
                ComponentManager.Singleton.InstanceFactory.SystemInstanceCreated -= OnSystemInstanceCreated;
            }
        }

        private void AttachToEngine()
        {
            Engine.UIReady += OnEngineUIReady;
            // ConsoleReady exists only on IEngine7; engines without it get only the UIReady path.
            if (Engine is IEngine7 engine7)
            {
                engine7.ConsoleReady += OnConsoleReady;
            }
        }

        private void OnConsoleReady()
        {
            // The host is opened on a separate thread because the next line blocks the current
            // one; run inline, the wait would come only after creation, and the console-ready
            // callback would never return.
            Thread thread = new Thread(CreateCoDeSysPipe);
            thread.Start();
            eternity.WaitOne();
            Console.WriteLine("After wait main");
        }

        private void CreateCoDeSysPipe()
        {
            PluginServiceHost.CreateServiceHost();
            Console.WriteLine("CODESYS Communication Pipe ready");
        }

        private void OnEngineUIReady()
        {
            PluginServiceHost.CreateServiceHost();
        }

        /// <summary>
        /// Private method to initialize the MEF container.
        /// </summary>
        private void InitializeContainer()
        {
            ComposedServiceHosts.SetCompositionContainer(new CompositionContainer(new AggregateCatalog { Catalogs = { new AssemblyCatalog(Assembly.GetExecutingAssembly()), new AssemblyCatalog(typeof(IPortalApplicationService).Assembly) } }));
        }
    }
}

using System;
using System.Windows;
using System.ComponentModel.Composition;
using System.Reflection;

namespace TelriRa.Common.Application.Private
{
    /// <summary>
    /// An implementation of the IApplication interface that wraps the System.Windows.Application class.
    /// </summary>
    /// <remarks>This class will shut down the application with exit code 0. To shut down with a different code, hook the Exit event and set the ExitCode of the event's argument.</remarks>
    [Export(typeof(IApplication))]
    class ApplicationWrapper : IApplication
    {
        private readonly Lazy<Version> _Version;

        /// <summary>
        /// Initializes a new instance of the ApplicationWrapper class.
        /// </summary>
        public ApplicationWrapper()
        {
            // Lazy defers reading the entry assembly until Version is first read; after that the
            // same value is returned on every read.
            _Version = new Lazy<Version>(GetVersion);
        }

        private static Version GetVersion()
        {
            // Assuming entry assembly is the product (and uses one specific version of Common)
            return Assembly.GetEntryAssembly().GetName().Version;
        }

        /// <see cref="IApplication.Version"/>
        public Version Version { get { return _Version.Value; } }

        /// <see cref="IApplication.Exit"/>
        public event ExitEventHandler Exit
        {
            // Handlers are attached directly to Application.Current, so one must exist whenever a
            // handler is added or removed.
            add { System.Windows.Application.Current.Exit += value; }
            remove { System.Windows.Application.Current.Exit -= value; }
        }

        /// <see cref="IApplication.Shutdown"/>
        public void Shutdown()
        {
            // The flag is set before Shutdown so that code run during the shutdown already sees
            // true. It is never reset.
            IsShuttingDown = true;
            System.Windows.Application.Current.Shutdown();
        }

        /// <see cref="IApplication.IsShuttingDown"/>
        private bool _IsShuttingDown;

        /// <summary>
        /// Gets a value indicating whether Shutdown is in progress.
        /// </summary>
        public bool IsShuttingDown
        {
            get
            {
                return _IsShuttingDown;
            }
            private set
            {
                _IsShuttingDown = value;
            }
        }
    }
}

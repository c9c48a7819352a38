using TelriRa.AutomationPortal.Api.AutoStart;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.CommonSystemServices.Assertion;
using TelriRa.CommonSystemServices.IO;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Api.Devices.ExternalTools
{
    /// <summary>
    ///     Base class for external tools which can be started using the IStartable interface
    /// </summary>
    public abstract class StartableExternalTool : ExternalTool
    {
        /// <summary>
        ///     The associated startable object
        /// </summary>
        protected readonly IStartable m_Startable;

        /// <summary>
        ///     Error message
        /// </summary>
        protected abstract string ErrorMessage { get; }

        /// <summary>
        ///     Underlying process started when OpenAsync has been called
        /// </summary>
        private IProcess associatedProcess;

        /// <summary>
        ///     Defines the default behaviour when setting the Repository and IsOpen properties
        /// </summary>
        /// <param name="startable">
        ///     The IStartable embedded in the Tag object when a network
        ///     node is selected
        /// </param>
        protected StartableExternalTool(IStartable startable)
        {
            Assert.IsNotNull(startable, "startable must not be null");
            m_Startable = startable;
        }

        /// <summary>
        ///     True if the associated external tool is open
        /// </summary>
        public override bool IsOpen => associatedProcess != null && !associatedProcess.HasExited;

        /// <inheritdoc />
        public override bool ProjectCreated => true;

        /// <inheritdoc />
        public override IBuildable Buildable { get; } = null;

        /// <summary>
        ///     Opens the external tool
        /// </summary>
        public sealed override Task OpenAsync()
        {
            // Open runs on a thread-pool thread, so overrides must not touch UI objects directly;
            // the sealed override routes every tool through this path.
            return Task.Run(() => Open());
        }

        /// <summary>
        ///     Opens the external tool
        /// </summary>
        public abstract void Open();

        /// <summary>
        ///     Closes the external tool
        /// </summary>
        public override void Close()
        {
            // After the first call the process is disposed and cleared, so a repeated call does
            // nothing and IsOpen reports false.
            if (associatedProcess != null)
            {
                if (!associatedProcess.HasExited)
                {
                    // CloseMainWindow only asks the process to close; nothing waits for it or
                    // forces it, so the tool may keep running after Dispose.
                    associatedProcess.CloseMainWindow();
                }

                associatedProcess.Dispose();
                associatedProcess = null;
            }
        }
    }
}

using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.CommonSystemServices.Assertion;
using TelriRa.CommonSystemServices.IO;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Api.Devices.ExternalTools
{
    /// <summary>
    ///     Starts an external tool with a certain path
    /// </summary>
    public class CustomExternalTool : ExternalTool
    {
        private readonly IProcessService processService;
        private readonly ICustomExternalToolDescription customExternalToolDescription;
        private IProcess associatedProcess;

        /// <summary>
        ///     Defines the default behaviour when setting the Repository and IsOpen properties
        /// </summary>
        /// <param name="processService">Service for handling processes</param>
        /// <param name="customExternalToolDescription">
        ///     The external tool the object is supposed to open when calling the OpenAsync
        ///     method
        /// </param>
        public CustomExternalTool(IProcessService processService, ICustomExternalToolDescription customExternalToolDescription)
        {
            Assert.IsNotNull(processService, "processService must not be null");
            Assert.IsNotNull(customExternalToolDescription, "processService must not be null");
            Assert.IsNotNullOrWhiteSpace(customExternalToolDescription.Name, "customExternalToolDescription.Name must not be null or empty");
            Assert.IsNotNullOrWhiteSpace(customExternalToolDescription.Path, "customExternalToolDescription.Name must not be null or empty");

            this.processService = processService;
            this.customExternalToolDescription = customExternalToolDescription;
            // The tool name is fixed at construction from the description.
            Name = this.customExternalToolDescription.Name;
        }

        /// <summary>
        ///     True if the associated external tool is open
        /// </summary>
        public override bool IsOpen => associatedProcess != null && !associatedProcess.HasExited;

        /// <inheritdoc />
        public override bool ProjectCreated => true;

        /// <inheritdoc />
        public override bool IsBuildRequired => false;

        /// <inheritdoc />
        public override IBuildable Buildable { get; } = null;

        /// <summary>
        ///     Opens the external tool
        /// </summary>
        public override Task OpenAsync()
        {
            // Opening runs on the thread pool. Failures surface through the returned task.
            return Task.Run(() => DoOpen());
        }

        /// <summary>
        ///     Closes the external tool
        /// </summary>
        public override void Close()
        {
            if (associatedProcess != null)
            {
                if (!associatedProcess.HasExited)
                {
                    // This only asks the main window to close and does not wait for the process to
                    // end.
                    associatedProcess.CloseMainWindow();
                }

                associatedProcess.Dispose();
                // Clearing the field makes IsOpen false, and the next open starts a new process.
                associatedProcess = null;
            }
        }

        /// <summary>
        ///     Method that actually opens the tool (thread safe!)
        /// </summary>
        private void DoOpen()
        {
            try
            {
                // Args are passed as one argument string of the start info.
                associatedProcess = this.processService.Start(new System.Diagnostics.ProcessStartInfo(customExternalToolDescription.Path, customExternalToolDescription.Args));
            }
            catch (FileNotFoundException ex)
            {
                // Only a missing file or a Win32 start failure is wrapped here; other exceptions
                // pass through unchanged.
                throw new OpenExternalToolException(string.Format("{0} '{1}': {2}", ApiTexts.CouldNotOpen, customExternalToolDescription.Path, ex.Message));
            }
            catch (Win32Exception ex)
            {
                throw new OpenExternalToolException(string.Format("{0} '{1}': {2}", ApiTexts.CouldNotOpen, customExternalToolDescription.Path, ex.Message));
            }
        }
    }
}

using TelriRa.AutomationPortal.Api.Builder;
using System;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Api.Devices.ExternalTools
{
    /// <summary>
    ///     Abstract base class for external tools
    /// </summary>
    public abstract class ExternalTool : IExternalTool
    {
        /// <summary>
        /// No default is assigned here; Name and IconImageSource stay null until a derived tool or
        /// caller sets them.
        /// </summary>
        private string name;

        /// <summary>
        ///     Name of the external tool
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// The icon is kept as a source string, not a loaded image; this class never resolves or
        /// checks it.
        /// </summary>
        private string iconImageSource;

        /// <summary>
        ///     Icon of the external tool
        /// </summary>
        public string IconImageSource
        {
            get { return iconImageSource; }
            set { iconImageSource = value; }
        }

        /// <inheritdoc />
        public virtual Type SupportedBuildableType => typeof(IBuildable);

        /// <summary>
        ///     True if the associated external tool is open
        /// </summary>
        public abstract bool IsOpen { get; }

        /// <summary>
        ///     True if a project is created for the external tool
        /// </summary>
        public abstract bool ProjectCreated { get; }

        /// <summary>
        ///     True if the external tool should be built before opening it
        /// </summary>
        public abstract bool IsBuildRequired { get; }

        /// <summary>
        ///     The object that should be built
        /// </summary>
        public abstract IBuildable Buildable { get; }

        /// <summary>
        ///     Opens the external tool
        /// </summary>
        public abstract Task OpenAsync();

        /// <summary>
        ///     Closes the external tool
        /// </summary>
        public abstract void Close();
    }
}

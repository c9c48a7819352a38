using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Builder
{
    /// <summary>
    /// Builds, deploys and retrieves the projects of one kind of <see cref="IBuildable"/> (one per plug-in).
    /// </summary>
    public interface IBuilder
    {
        /// <summary>
        /// The buildable type this builder handles; the build service passes it the buildables of that type.
        /// </summary>
        Type SupportedBuildableType { get; }

        /// <summary>
        /// Receives only buildables of SupportedBuildableType.
        /// </summary>
        Task BuildAsync(IEnumerable<IBuildable> buildables);

        /// <summary>
        /// ipAddress names the device the built project goes to.
        /// </summary>
        Task DeployAsync(string ipAddress, IEnumerable<IBuildable> buildables);

        /// <summary>
        /// Reads the project back from the device at ipAddress.
        /// </summary>
        Task RetrieveAsync(string ipAddress, IEnumerable<IBuildable> buildables);

        /// <returns>A task, or null when there is nothing to refresh.</returns>
        Task RefreshAsync(IEnumerable<IBuildable> buildables);

        /// <summary>
        /// Receives the same buildables as the other calls.
        /// </summary>
        Task Clean(IEnumerable<IBuildable> buildables);

        Task Save(IEnumerable<IBuildable> buildables);

        /// <summary>
        /// Closes any project the builder holds open for these buildables.
        /// </summary>
        Task CloseOpenProject(IEnumerable<IBuildable> buildables);

        /// <summary>
        /// Deletes what the solution's parts share in the device's project, once no built part of the solution is left.
        /// </summary>
        void DeleteSharedObjects(IDevicePortalObject devicePortalObject, SolutionPortalObject solutionObject);
    }
}

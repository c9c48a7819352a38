using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Api.Builder
{
    /// <summary>
    /// Hands buildables to the <see cref="IBuilder"/>s that support them.
    /// </summary>
    public interface IBuildService
    {
        /// <summary>
        /// True while a build started through this service runs.
        /// </summary>
        bool IsBuilding { get; }

        /// <summary>
        /// Builds the buildables that need a build, with the builders of the given buildable types (all builders when none is given).
        /// </summary>
        Task BuildAsync(IEnumerable<IBuildable> buildables, params Type[] typesToBuild);

        /// <summary>
        /// Builds all given buildables, not only those needing a build.
        /// </summary>
        Task RebuildAsync(IEnumerable<IBuildable> buildables);

        /// <summary>
        /// ipAddress names the device deployed to after building.
        /// </summary>
        Task BuildAndDeployAsync(string ipAddress, IEnumerable<IBuildable> buildables);

        Task RetrieveProjectAsync(string ipAddress, IEnumerable<IBuildable> buildables);

        /// <summary>
        /// Passed on to the builders' CloseOpenProject.
        /// </summary>
        Task CloseOpenProject(IEnumerable<IBuildable> buildables);
    }
}

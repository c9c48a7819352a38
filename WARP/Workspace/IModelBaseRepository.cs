using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Repository;
using TelriRa.Common.Project;

namespace TelriRa.AutomationPortal.Workspace
{
    /// <summary>
    /// The workspace's models (devices, drawing objects, lines, connections) of the open project; emptied when the project closes.
    /// </summary>
    public interface IModelBaseRepository : IRepository<ModelBase>, IProjectAware
    {
    }

    /// <summary>
    /// Fills the <see cref="IModelBaseRepository"/> with the models of a loaded project.
    /// </summary>
    public interface IModelBaseRepositoryInitializer : IRepositoryInitializer<ModelBase>
    {
    }
}

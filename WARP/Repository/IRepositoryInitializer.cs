/*
 * Extends a repository of entities with Initialize, which takes the entities to seed it with.
 */
using TelriRa.AutomationPortal.Api.Repository;
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Repository
{
    public interface IRepositoryInitializer<TEntity> : IRepository<TEntity>
    {
        void Initialize(IEnumerable<TEntity> entities);
    }
}

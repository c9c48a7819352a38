using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace TelriRa.AutomationPortal.Api.Repository
{
    /// <summary>
    /// Every repository is also a change source, through INotifyCollectionChanged and
    /// INotifyEntityPropertyChanged&lt;TEntity&gt;. GetEnumerator is declared directly instead of
    /// inheriting IEnumerable&lt;TEntity&gt;. A foreach over a repository still works by pattern,
    /// but a repository cannot be passed where IEnumerable&lt;TEntity&gt; is expected; use GetAll
    /// for that.
    /// </summary>
    public interface IRepository<TEntity> : INotifyCollectionChanged, INotifyEntityPropertyChanged<TEntity>
    {
        /// <summary>
        /// Return all entities.
        /// </summary>
        /// <returns>Entities.</returns>
        IEnumerable<TEntity> GetAll();

        /// <summary>
        /// Return all entities of the specified type.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <returns>Entities of the specified type.</returns>
        IEnumerable<T> GetOfType<T>();

        /// <summary>
        /// Return entities matching the provided predicate. For example:
        /// repository.Get(entity => entity.Id == 1234)
        /// </summary>
        /// <param name="predicate">The predicate used to lookup.</param>
        /// <returns>Entities matching the predicate.</returns>
        IEnumerable<TEntity> Get(Func<TEntity, bool> predicate);

        /// <summary>
        /// Add an entity.
        /// </summary>
        /// <param name="entity">The entity to add.</param>
        void Add(TEntity entity);

        /// <summary>
        /// Add entities.
        /// </summary>
        /// <param name="entities">The entities to add.</param>
        void AddRange(IEnumerable<TEntity> entities);

        /// <summary>
        /// Remove an entity.
        /// </summary>
        /// <param name="entity">The entity to remove.</param>
        void Remove(TEntity entity);

        /// <summary>
        /// Remove entities.
        /// </summary>
        /// <param name="entities">The entities to remove.</param>
        void RemoveRange(IEnumerable<TEntity> entities);

        /// <summary>
        /// Remove all entities.
        /// </summary>
        void Clear();

        /// <summary>
        /// Return the enumerator.
        /// </summary>
        /// <returns>The enumerator.</returns>
        IEnumerator<TEntity> GetEnumerator();
    }
}

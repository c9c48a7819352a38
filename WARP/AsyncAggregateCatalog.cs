/*
 * Presents an AggregateCatalog produced by a task as if it were itself the catalog, so composition
 * can be set up before the parts are ready. Every query, enumeration, event subscription and
 * display property forwards to Task.Result, which blocks the caller until the task finishes and
 * rethrows a failure wrapped in AggregateException. The Task property has to be assigned before
 * any member is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal
{
    internal class AsyncAggregateCatalog : AggregateCatalog, IEnumerable<ComposablePartDefinition>, IEnumerable, IDisposable, System.ComponentModel.Composition.Hosting.INotifyComposablePartCatalogChanged, ICompositionElement
    {
        public Task<AggregateCatalog> Task { get; set; }


        public override IEnumerable<Tuple<ComposablePartDefinition, ExportDefinition>> GetExports(ImportDefinition definition)
        {
            return Task.Result.GetExports(definition);
        }

        protected override void Dispose(bool disposing)
        {
        }

        public override IEnumerator<ComposablePartDefinition> GetEnumerator()
        {
            return Task.Result.GetEnumerator();
        }

        public override IQueryable<ComposablePartDefinition> Parts
        {
            get { return Task.Result.Parts; }
        }


        IEnumerator<ComposablePartDefinition> IEnumerable<ComposablePartDefinition>.GetEnumerator()
        {
            return Task.Result.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)Task.Result).GetEnumerator();
        }


        /// <summary>
        /// Explicit reimplementation of IDisposable, so disposing through the interface reaches the
        /// inner catalog while the overridden Dispose(bool) leaves it alone. After the first call
        /// the task is swapped for a completed task with a null result, so a second call finds null
        /// and does nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
            var catalog = Task.Result;

            if (catalog != null)
            {
                catalog.Dispose();
                Task = System.Threading.Tasks.Task.FromResult((AggregateCatalog)null);
            }
        }


        event System.EventHandler<ComposablePartCatalogChangeEventArgs> System.ComponentModel.Composition.Hosting.INotifyComposablePartCatalogChanged.Changed
        {
            // Handlers are attached to the inner catalog, so change notifications are raised by
            // that catalog rather than by this wrapper.
            add { Task.Result.Changed += value; }
            remove { Task.Result.Changed -= value; }
        }

        event System.EventHandler<ComposablePartCatalogChangeEventArgs> System.ComponentModel.Composition.Hosting.INotifyComposablePartCatalogChanged.Changing
        {
            add { Task.Result.Changing += value; }
            remove { Task.Result.Changing -= value; }
        }


        string ICompositionElement.DisplayName
        {
            get { return ((ICompositionElement)Task.Result).DisplayName; }
        }

        ICompositionElement ICompositionElement.Origin
        {
            get { return ((ICompositionElement)Task.Result).Origin; }
        }
    }
}

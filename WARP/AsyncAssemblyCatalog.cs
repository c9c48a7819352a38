/*
 * Wraps an assembly that is still loading and builds an AssemblyCatalog from it once the load task
 * completes; every member then forwards to that catalog and blocks until it exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Reflection;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal
{
    internal class AsyncAssemblyCatalog : IEnumerable<ComposablePartDefinition>, IEnumerable, IDisposable, ICompositionElement
    {
        private Task<AssemblyCatalog> Task;

        public AsyncAssemblyCatalog(Task<Assembly> assembly)
        {
            // The continuation runs only if the assembly task ran to completion; if it faulted or
            // was canceled, the continuation is canceled and every later Task.Result throws an
            // AggregateException.
            Task = assembly.ContinueWith(a => new AssemblyCatalog(a.Result), TaskContinuationOptions.OnlyOnRanToCompletion);
        }


        IEnumerator<ComposablePartDefinition> IEnumerable<ComposablePartDefinition>.GetEnumerator()
        {
            return Task.Result.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)Task.Result).GetEnumerator();
        }

        void IDisposable.Dispose()
        {
            var catalog = Task.Result;
            // A null result marks the catalog as released, so disposal happens once.
            if (catalog != null)
            {
                catalog.Dispose();
                Task = System.Threading.Tasks.Task.FromResult((AssemblyCatalog)null);
            }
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

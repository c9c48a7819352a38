/*
 * Exports a Prism module through MEF. When Prism initializes the module, it hands the call to the
 * injected SubProjectRemover so that component can start its own setup.
 */
using TelriRa.AutomationPortal.Data.Private;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using System.ComponentModel.Composition;

namespace TelriRa.AutomationPortal.Data
{
    [ModuleExport(typeof(DataModule))]
    internal class DataModule : IModule
    {
        private readonly SubProjectRemover _subProjectRemover;

        [ImportingConstructor]
        public DataModule(SubProjectRemover subProjectRemover)
        {
            _subProjectRemover = subProjectRemover;
        }

        public void Initialize()
        {
            _subProjectRemover.Initialize();
        }
    }
}

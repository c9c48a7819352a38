// Stand-in for Prism 4 MEF extensions (Microsoft.Practices.Prism.MefExtensions.Modularity): marks a class as a module exported to MEF.
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    /// <summary>
    /// Exports the class under the <see cref="IModule"/> contract; <see cref="MefBootstrapper"/> creates and initializes every such module.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ModuleExportAttribute : ExportAttribute
    {
        public ModuleExportAttribute(Type moduleType)
            : base(typeof(IModule))
        {
            ModuleType = moduleType;
        }

        public Type ModuleType { get; }
    }
}

// Stand-in for Prism 4 (Microsoft.Practices.Prism.Modularity): the module contract; the bootstrapper calls Initialize on each module.
namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}

// Stand-in for Prism.Modularity.ModuleCatalog (Prism is not served): the program adds no module
// (its only call passes null), so the catalog keeps nothing.

namespace Prism.Modularity
{
    /// <summary>
    /// The bootstrapper's module catalog.
    /// </summary>
    public class ModuleCatalog : IModuleCatalog
    {
        public void AddModule(ModuleInfo moduleInfo)
        {
        }
    }
}

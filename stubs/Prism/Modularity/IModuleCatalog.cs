// Stand-in for Prism.Modularity.IModuleCatalog (Prism is not served): the member the code calls.

namespace Prism.Modularity
{
    /// <summary>
    /// The modules the bootstrapper knows of.
    /// </summary>
    public interface IModuleCatalog
    {
        void AddModule(ModuleInfo moduleInfo);
    }
}

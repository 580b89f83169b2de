// Stand-in for Prism.Modularity.ModuleCatalog (Prism is not served): a list of the modules added.

using System.Collections.Generic;

namespace Prism.Modularity
{
    /// <summary>
    /// Keeps the modules added to it; a null module is ignored.
    /// </summary>
    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> modules = new List<ModuleInfo>();

        public void AddModule(ModuleInfo moduleInfo)
        {
            if (moduleInfo != null)
            {
                modules.Add(moduleInfo);
            }
        }
    }
}

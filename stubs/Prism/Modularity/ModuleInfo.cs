// Stand-in for Prism.Modularity.ModuleInfo (Prism is not served): the type only, as the code names it.

namespace Prism.Modularity
{
    /// <summary>
    /// Describes a module of the application; the program adds none.
    /// </summary>
    public class ModuleInfo
    {
    }
}

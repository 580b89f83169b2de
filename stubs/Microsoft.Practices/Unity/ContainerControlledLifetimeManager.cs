// Stand-in for Microsoft.Practices.Unity.ContainerControlledLifetimeManager (old Unity namespace):
// a thin hand-on to Unity 5.11.10's Unity.Lifetime.ContainerControlledLifetimeManager.

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// One shared instance per container (a singleton registration).
    /// </summary>
    public class ContainerControlledLifetimeManager : global::Unity.Lifetime.ContainerControlledLifetimeManager
    {
    }
}

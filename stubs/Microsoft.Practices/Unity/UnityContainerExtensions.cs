// Stand-in for the RegisterType extensions of the old Microsoft.Practices.Unity namespace: thin
// hand-ons to Unity 5.11.10's IUnityContainer.RegisterType.

using Unity;
using Unity.Lifetime;

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// Generic type registrations on a Unity 5 container.
    /// </summary>
    public static class UnityContainerExtensions
    {
        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container) where TTo : TFrom
        {
            return container.RegisterType(typeof(TFrom), typeof(TTo), null, null);
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, ITypeLifetimeManager lifetimeManager) where TTo : TFrom
        {
            return container.RegisterType(typeof(TFrom), typeof(TTo), null, lifetimeManager);
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, string name) where TTo : TFrom
        {
            return container.RegisterType(typeof(TFrom), typeof(TTo), name, null);
        }
    }
}

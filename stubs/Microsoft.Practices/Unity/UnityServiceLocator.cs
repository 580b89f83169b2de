// Stand-in for Microsoft.Practices.Unity.UnityServiceLocator (old Unity.ServiceLocation adapter):
// CommonServiceLocator 2.0.5 has no Unity adapter, so this small one resolves through a Unity 5
// container.

using System;
using System.Collections.Generic;
using CommonServiceLocator;
using Unity;

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// A service locator over a Unity container: keyed lookups are named registrations.
    /// </summary>
    public class UnityServiceLocator : ServiceLocatorImplBase
    {
        private readonly IUnityContainer container;

        public UnityServiceLocator(IUnityContainer container)
        {
            this.container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return container.Resolve(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return container.ResolveAll(serviceType);
        }
    }
}

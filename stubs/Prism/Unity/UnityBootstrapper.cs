// Stand-in for Prism.Unity.UnityBootstrapper (Prism is not served): the members the code uses, with
// Run calling the steps in Prism's order.

using System.Windows;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Prism.Events;
using Prism.Modularity;
using Unity;

namespace Prism.Unity
{
    /// <summary>
    /// Builds the module catalog and the Unity container, sets the service locator over the
    /// container, then creates and initializes the shell.
    /// </summary>
    public abstract class UnityBootstrapper
    {
        public IUnityContainer Container { get; private set; }

        public IModuleCatalog ModuleCatalog { get; private set; }

        public DependencyObject Shell { get; private set; }

        public void Run()
        {
            ModuleCatalog = new ModuleCatalog();
            ConfigureModuleCatalog();

            // A Unity 5 container already resolves IUnityContainer to itself.
            Container = new UnityContainer();
            ConfigureContainer();
            ConfigureServiceLocator();

            Shell = CreateShell();
            if (Shell != null)
            {
                InitializeShell();
            }
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void ConfigureModuleCatalog()
        {
        }

        /// <summary>
        /// Registers one shared event aggregator.
        /// </summary>
        protected virtual void ConfigureContainer()
        {
            Container.RegisterType(typeof(IEventAggregator), typeof(EventAggregator), null, new ContainerControlledLifetimeManager());
        }

        protected virtual void ConfigureServiceLocator()
        {
            UnityServiceLocator locator = new UnityServiceLocator(Container);
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        protected virtual void InitializeShell()
        {
        }
    }
}

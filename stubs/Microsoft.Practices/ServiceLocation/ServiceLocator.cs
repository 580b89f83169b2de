// Stand-in for Microsoft.Practices.ServiceLocation (old CommonServiceLocator namespace): a thin
// hand-on to CommonServiceLocator 2.0.5, whose ServiceLocator lives in namespace CommonServiceLocator.

using CommonServiceLocator;

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// The application-wide service locator, kept by CommonServiceLocator.ServiceLocator.
    /// </summary>
    public static class ServiceLocator
    {
        public static IServiceLocator Current => CommonServiceLocator.ServiceLocator.Current;

        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(newProvider);
        }
    }
}

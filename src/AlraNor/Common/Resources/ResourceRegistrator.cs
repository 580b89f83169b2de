using System.Threading;

namespace AlraNor.Common.Resources
{
    /// <summary>
    /// Sets up resource lookups at startup.
    /// </summary>
    internal static class ResourceRegistrator
    {
        /// <summary>
        /// Fixes the culture of resource lookups to the UI culture the application started with, so
        /// lookups from worker threads give the same texts.
        /// </summary>
        public static void Initialization()
        {
            AlraNor.Properties.Resources.Culture = Thread.CurrentThread.CurrentUICulture;
        }
    }
}

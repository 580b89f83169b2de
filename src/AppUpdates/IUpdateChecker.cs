using System.Collections.Generic;
using System.Threading.Tasks;

using AlraNor.Updater.Core;

namespace AppUpdates
{
    /// <summary>
    /// Fetches the list of published applications from the update server.
    /// </summary>
    internal interface IUpdateChecker
    {
        Task<IEnumerable<ApplicationInfo>> CheckForUpdates(string url);
    }
}

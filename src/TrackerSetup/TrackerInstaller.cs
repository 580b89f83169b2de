using NoOpChecks;

namespace TrackerSetup
{
    /// <summary>
    /// PT4 installer: its check always passes and it has nothing to install; PT4's follow-ups run
    /// through IUpdateService.
    /// </summary>
    internal class TrackerInstaller : NoOpRule
    {
    }
}

using NoOpChecks;

namespace DatabaseInstallers
{
    /// <summary>
    /// HM3 installer: its check always passes and it has nothing to install.
    /// </summary>
    internal class DatabaseInstaller : NoOpRule
    {
    }
}

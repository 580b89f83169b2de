using NoOpChecks;

namespace DatabaseInstallers
{
    /// <summary>
    /// HM3 installer: the code names no HM3 file to edit, so it is the NoOpRule (check passes,
    /// nothing to install).
    /// </summary>
    internal class DatabaseInstaller : NoOpRule
    {
    }
}

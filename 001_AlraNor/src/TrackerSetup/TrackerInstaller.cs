using NoOpChecks;

namespace TrackerSetup
{
    /// <summary>
    /// PT4 installer: the code names no PT4 file to edit, so it is the NoOpRule (check passes,
    /// nothing to install); PT4's follow-ups run through IUpdateService.
    /// </summary>
    internal class TrackerInstaller : NoOpRule
    {
    }
}

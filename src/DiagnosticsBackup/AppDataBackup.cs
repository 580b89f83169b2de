using System.IO;
using App.FilePaths;

namespace DiagnosticsBackup
{
    /// <summary>
    /// Keeps a copy of the settings file in the application data folder.
    /// </summary>
    internal class AppDataBackup : IBackupTask
    {
        public void Refresh()
        {
            if (File.Exists("settings.xml"))
            {
                File.Copy("settings.xml", Path.Combine(AppPaths.GetAppDataDirectory(), "settings.xml.bak"), true);
            }
        }
    }
}

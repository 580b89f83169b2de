using AlraNor.Common.Resources;
using AlraNor.Common.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace ClientVersionChecks {
  /// <summary>
  /// Startup check that warns when the companion client is older than MinimumVersion. It never
  /// installs anything.
  /// </summary>
  internal class ClientVersionRule : IDatabaseInstaller {
    private static readonly Version MinimumVersion;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CheckRequirement(MessageDialog dialog) {
      Version installedVersion;
      // If no installation is found, the check passes, so a missing client is never reported as
      // outdated.
      if (!TryGetInstalledVersion(out installedVersion))
        return true;
      if (installedVersion < MinimumVersion) {
        dialog.Notification = string.Format(CommonResourceManager.Instance.GetResourceString(Localization.StringTable.GetString(23840)), installedVersion, MinimumVersion);
        // The dialog action opens a link taken from resources, so the user can fetch a newer
        // client.
        dialog.SetOkAction(() => BrowserHelper.OpenLinkInBrowser(CommonResourceManager.Instance.GetResourceString(Localization.StringTable.GetString(49358))));
        return false;
      }
      return true;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public MessageDialog Install() => null;
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool TryGetInstalledVersion(out Version version) {
      version = null;
      string executablePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), Localization.StringTable.GetString(20810), Localization.StringTable.GetString(20852), Localization.StringTable.GetString(23920));
      string displayVersion;
      // The executable's file version is checked before the uninstall registry and takes priority
      // over it.
      if (File.Exists(executablePath)) {
        FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(executablePath);
        version = new Version(versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart);
        return true;
      }
      if (RegistryUtils.TryFindInUninstallRegistryByDisplayName(Localization.StringTable.GetString(20852), Localization.StringTable.GetString(23972), out displayVersion) && !string.IsNullOrEmpty(displayVersion) && Version.TryParse(displayVersion, out version)) {
        // A registry string with three parts, such as "1.6.3167", parses with Revision -1. It is
        // rebuilt as 1.6.1.3167 so its third number lands in the last field, as in MinimumVersion.
        if (version.Revision < 0)
          version = new Version(version.Major, version.Minor, 1, version.Build);
        return true;
      }
      return false;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    static ClientVersionRule() {
      MinimumVersion = new Version(1, 6, 6, 3167);
    }
  }
}

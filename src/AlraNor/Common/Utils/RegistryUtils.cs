using Microsoft.Win32;

namespace AlraNor.Common.Utils
{
    /// <summary>
    /// Lookups in the Windows uninstall registry.
    /// </summary>
    internal static class RegistryUtils
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private const string UninstallKey32 = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Finds the installed program whose DisplayName equals displayName (machine and user
        /// entries, 64- and 32-bit) and returns its value named valueName.
        /// </summary>
        public static bool TryFindInUninstallRegistryByDisplayName(string displayName, string valueName, out string value)
        {
            foreach (RegistryKey root in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                foreach (string path in new[] { UninstallKey, UninstallKey32 })
                {
                    using (RegistryKey uninstall = root.OpenSubKey(path))
                    {
                        if (uninstall == null)
                        {
                            continue;
                        }

                        foreach (string name in uninstall.GetSubKeyNames())
                        {
                            using (RegistryKey program = uninstall.OpenSubKey(name))
                            {
                                if (program != null && displayName.Equals(program.GetValue("DisplayName") as string))
                                {
                                    value = program.GetValue(valueName)?.ToString();
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            value = null;
            return false;
        }
    }
}

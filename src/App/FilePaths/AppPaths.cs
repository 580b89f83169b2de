/*
 * Builds the paths and addresses the updater uses: update URLs resolved against UpdateBaseUrl, a
 * working folder under the system temp directory, and the client's roaming settings file. Each URL
 * call constructs a new XmlSettingsStore, so it reflects settings.xml as currently stored.
 */
using System;
using System.IO;
using System.Reflection;

namespace App.FilePaths
{
    internal static class AppPaths
    {
        public static string GetExecutablePath()
        {
            return Assembly.GetEntryAssembly().Location;
        }

        public static string GetBaseUrl()
        {
            // Relative resolution drops the base path's last segment unless it ends in a slash. A
            // base path of /app/ gives /app/updates/, but /app gives /updates/.
            var baseUri = new Uri(new Uri(new XmlSettingsStore().GetSettings().UpdateBaseUrl), "updates/");
            return baseUri.AbsoluteUri;
        }

        public static string ResolveUrl(string downloadUri)
        {
            var baseUri = new Uri(new XmlSettingsStore().GetSettings().UpdateBaseUrl);
            // An absolute downloadUri replaces the base entirely; a relative one resolves the same
            // way as above.
            var fullUri = new Uri(baseUri, downloadUri);
            return fullUri.AbsoluteUri;
        }

        public static string GetTempDirectory()
        {
            return Path.Combine(Path.GetTempPath(), "PPPC_Updates");
        }

        public static string GetAppDataDirectory()
        {
            return Path.Combine(GetTempDirectory(), "PPPC_Updates");
        }

        public static string GetUnpackDirectory()
        {
            return Path.Combine(GetAppDataDirectory(), "new");
        }

        /// <summary>
        /// The client's settings file in the roaming application data folder (the same file
        /// LauncherConfigPatch edits).
        /// </summary>
        public static string GetRoamingConfigPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Localization.StringTable.GetString(20698), Localization.StringTable.GetString(23742), Localization.StringTable.GetString(24864));
        }
    }
}

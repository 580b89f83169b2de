using System.Diagnostics;

namespace AlraNor.Common.Utils
{
    /// <summary>
    /// Opens links in the default browser.
    /// </summary>
    internal static class BrowserHelper
    {
        public static void OpenLinkInBrowser(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
        }
    }
}

// Stand-in for a hidden-string accessor (HandleSource.GetDebugFileName): returns the placeholder token
// used as the overlay debug file name.

namespace Localization
{
    /// <summary>
    /// Hidden string of the overlay: its debug file name.
    /// </summary>
    internal static class HandleSource
    {
        public static string GetDebugFileName()
        {
            return "sDebugFileName";
        }
    }
}

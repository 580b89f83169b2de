// Stand-in for a hidden-string accessor (HandleSource.cKA7BnLw5J): returns the placeholder token used
// as the overlay debug file name.

namespace bNJogy3i8Q9M9mgqTwY
{
    /// <summary>
    /// Hidden string of the overlay: its debug file name.
    /// </summary>
    internal static class HandleSource
    {
        public static string cKA7BnLw5J()
        {
            return "scKA7BnLw5J";
        }
    }
}

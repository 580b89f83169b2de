// Stand-in for a hidden-string accessor of the trust check (TrustStrings.GetString): returns
// the placeholder token "s<id>". The caller parses it as a Guid, which a token is not; that call is
// only reached by the Windows trust check.

namespace WinTrust
{
    /// <summary>
    /// Hidden strings of the security verification.
    /// </summary>
    internal static class TrustStrings
    {
        public static string GetString(int id)
        {
            return "s" + id;
        }
    }
}

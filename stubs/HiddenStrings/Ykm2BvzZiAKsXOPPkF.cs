// Stand-in for a hidden-string accessor of the trust check (Ykm2BvzZiAKsXOPPkF.VheEJ8H5Uc): returns
// the placeholder token "s<id>". The caller parses it as a Guid, which a token is not; that call is
// only reached by the Windows trust check.

namespace T3SKHmfqYDmud4mXv1
{
    /// <summary>
    /// Hidden strings of the security verification.
    /// </summary>
    internal static class Ykm2BvzZiAKsXOPPkF
    {
        public static string VheEJ8H5Uc(int id)
        {
            return "s" + id;
        }
    }
}

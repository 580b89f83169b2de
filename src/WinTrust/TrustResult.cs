namespace WinTrust
{
    /// <summary>
    /// Result code of WinVerifyTrust; 0 means the file is trusted.
    /// </summary>
    internal enum TrustResult : uint
    {
    }
}

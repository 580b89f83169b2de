namespace T3SKHmfqYDmud4mXv1
{
    /// <summary>
    /// Result code of WinVerifyTrust; 0 means the file is trusted.
    /// </summary>
    internal enum TrustResult : uint
    {
    }
}
